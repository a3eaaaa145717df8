/*
 * Per-pixel transforms, each taking one pixel's byte array, changing indexes 0 to 2 in place and
 * returning the same array. One class leaves the pixel as it is, three zero a single index, five
 * permute the three indexes, one averages them, and three posterize each index into 2, 3 or 4
 * levels. Any byte past index 2 is never read or written.
 */
namespace ColorDetector.ViewModels
{
    /// <summary>
    /// Pixel function class to map pixels in the image.
    /// </summary>
    public class PixelFunctionDefault : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Returns the caller's array unchanged.
            return pixel;
        }
    }

    /// <summary>
    /// Extracts the red color of the image.
    /// </summary>
    public class ExtractRed : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Only index 0 is cleared; indexes 1 and 2 keep their values.
            pixel[0] = 0;
            return pixel;
        }
    }

    /// <summary>
    /// Extracts the green color the image.
    /// </summary>
    public class ExtractGreen : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            pixel[1] = 0;
            return pixel;
        }
    }

    /// <summary>
    /// Extracts the blue color of the image.
    /// </summary>
    public class ExtractBlue : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            pixel[2] = 0;
            return pixel;
        }
    }

    /// <summary>
    /// Switches the RBG filter order of the image.
    /// </summary>
    public class SwitchRBG : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Keeps index 0 and swaps indexes 1 and 2, so (10, 20, 30) becomes (10, 30, 20).
            byte blue = pixel[0];
            byte red = pixel[1];
            byte green = pixel[2];

            pixel[0] = blue;
            pixel[1] = green;
            pixel[2] = red;

            return pixel;
        }
    }

    /// <summary>
    /// Switches the filter to GRB
    /// </summary>
    public class SwitchGRB : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Swaps indexes 0 and 1 and keeps index 2, so (10, 20, 30) becomes (20, 10, 30).
            byte blue = pixel[0];
            byte red = pixel[1];
            byte green = pixel[2];

            pixel[0] = red;
            pixel[1] = blue;
            pixel[2] = green;

            return pixel;
        }
    }

    /// <summary>
    /// Switches the filter to GBR
    /// </summary>
    public class SwitchGBR : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Rotates so that index 0 takes the old index 2, index 1 takes the old index 0 and
            // index 2 takes the old index 1: (10, 20, 30) becomes (30, 10, 20).
            byte blue = pixel[0];
            byte red = pixel[1];
            byte green = pixel[2];

            pixel[0] = green;
            pixel[1] = blue;
            pixel[2] = red;

            return pixel;
        }
    }

    /// <summary>
    /// Switches the filter to BRG
    /// </summary>
    public class SwitchBRG : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Rotates the other way: (10, 20, 30) becomes (20, 30, 10).
            byte blue = pixel[0];
            byte red = pixel[1];
            byte green = pixel[2];

            pixel[0] = red;
            pixel[1] = green;
            pixel[2] = blue;

            return pixel;
        }
    }

    /// <summary>
    /// Switches the filter to BGR.
    /// </summary>
    public class SwitchBGR : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            // Swaps indexes 0 and 2 and keeps index 1, so (10, 20, 30) becomes (30, 20, 10).
            byte blue = pixel[0];
            byte red = pixel[1];
            byte green = pixel[2];

            pixel[0] = green;
            pixel[1] = red;
            pixel[2] = blue;

            return pixel;
        }
    }

    /// <summary>
    /// Converts the image to grayscale by averaging the three channels.
    /// </summary>
    public class Gray : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            float blue = pixel[0];
            float red = pixel[1];
            float green = pixel[2];

            // Sums in float and truncates: (10, 20, 31) gives 61 / 3 = 20.33, stored as 20. The
            // largest sum is 765, whose average of 255 still fits a byte.
            byte average = (byte)((float)(red + green + blue) / 3);

            pixel[0] = average;
            pixel[1] = average;
            pixel[2] = average;
            return pixel;
        }
    }

    /// <summary>
    /// Splits the image using a filter
    /// </summary>
    public class Split1 : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            pixel[0] = split(pixel[0]);
            pixel[1] = split(pixel[1]);
            pixel[2] = split(pixel[2]);
            return pixel;
        }

        private byte split(byte v)
        {
            // Two levels: 0..127 becomes 0 and 128..255 becomes 255.
            if (v < 128)
            {
                return 0;
            }
            else
            {
                return 255;
            }
        }
    }

    public class Split2 : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            pixel[0] = split(pixel[0]);
            pixel[1] = split(pixel[1]);
            pixel[2] = split(pixel[2]);
            return pixel;
        }

        private byte split(byte v)
        {
            // Three levels: 0..84 becomes 0, 85..170 becomes 128 and 171..255 becomes 255.
            if (v < 85)
            {
                return 0;
            }
        
            if (v < 171)
            {
                return 128;
            }

            return 255;
        }
    }

    public class Split3 : IPixelFunction
    {
        public byte[] Eval(byte[] pixel)
        {
            pixel[0] = split(pixel[0]);
            pixel[1] = split(pixel[1]);
            pixel[2] = split(pixel[2]);
            return pixel;
        }

        private byte split(byte v)
        {
            // Four levels: 0..63 becomes 0, 64..127 becomes 86, 128..191 becomes 171 and 192..255
            // becomes 255.
            if (v < 64)
            {
                return 0;
            }
            else if (v < 128)
            {
                return 86;
            }
            else if (v < 192)
            {
                return 171;
            }
            else
            {
                return 255;
            }
        }
    }


}
