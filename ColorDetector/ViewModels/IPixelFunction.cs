/*
 * Contract for mapping one pixel's bytes to a new byte array.
 */
namespace ColorDetector.ViewModels
{
	public interface IPixelFunction
	{
		byte[] Eval(byte[] pixel);
	}
}
