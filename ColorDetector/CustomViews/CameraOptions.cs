namespace ColorDetector.CustomViews
{
	public enum
	CameraOptions
	{
		// Rear camera.
		Rear,
		// Front camera.
		Front
	}
}
