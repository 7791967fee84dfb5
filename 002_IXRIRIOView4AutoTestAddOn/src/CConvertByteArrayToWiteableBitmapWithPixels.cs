/*
 * Turns display data made of byte columns into a black and white Bgr32 WriteableBitmap plus two
 * pixel arrays. Each byte array is a band 8 pixels high, and each byte is one column of that band,
 * with bit 0 the top line and bit 7 the bottom one. A set bit paints its pixel black on a white
 * ground. FlexPosBytesAsByteArray cuts a flat buffer into 8 bands and passes them to
 * FlexPosBytesAsListOfByteArrays, which does the drawing. The result holds the bitmap, the flat
 * 4-bytes-per-pixel buffer and an [x, y] array.
 */
using DisplaySnifferGUI;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOn
{
    internal class CConvertByteArrayToWiteableBitmapWithPixels
    {
        /// <summary>
        /// Width is the longest band in bytes, and height is (bands + 2) * 8 lines, so two white
        /// bands follow the data. Bands shorter than the widest stay white on the right. For 8
        /// bands of 128 bytes this gives 128 × 80 pixels and 128 * 80 * 4 = 40960 bytes.
        /// </summary>
        public static CWriteableBitmapWithPixelsSavedInArray FlexPosBytesAsListOfByteArrays(List< byte[]> a_DisplayData)
        {
            List <byte[]> l_DisplayData = a_DisplayData;
            int l_iMaxLengthXCoordinate = 0;
            int l_iYMaxLength = (l_DisplayData.Count() + 2) * 8;
            int l_iXCoordinate = 0;
            int l_iYCoordinate = 0;

            foreach (byte[] l_ByteArray in l_DisplayData)
            {
                if (l_ByteArray.Count() > l_iMaxLengthXCoordinate)
                {
                    l_iMaxLengthXCoordinate = l_ByteArray.Count();
                }
            }

            // Bgr32 uses 4 bytes per pixel; setting all of them to 255 makes every pixel start
            // white.
            byte[] l_bPixelsArray = new byte[l_iMaxLengthXCoordinate * l_iYMaxLength * 4];  
            for (int i = 0; i < l_bPixelsArray.Count(); i++)
            {
                l_bPixelsArray[i] = 255;
            }
            foreach (var l_ByteArray in l_DisplayData)
            {
                foreach (var l_Byte in l_ByteArray)
                {
                    byte l_b = l_Byte;
                    if (l_b >= 128)
                    {
                        // Each row is 8 pixel lines of the widest row's width.
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 7)] = 0;
                        // This write and its three neighbours cover the four bytes of pixel (x,
                        // band * 8 + k), at offset ((band * 8 + k) * W + x) * 4. For band 0,
                        // column 0 and bit 7 with W = 128, that offset is 7 * 128 * 4 = 3584.
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 7)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 7)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 7)] = 0;
                        l_b = (byte)(l_b & 127);
                    }
                    if (l_b >= 64)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 6)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 6)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 6)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 6)] = 0;
                        l_b = (byte)(l_b & 191);
                    }
                    if (l_b >= 32)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 5)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 5)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 5)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 5)] = 0;
                        l_b = (byte)(l_b & 223);
                    }
                    if (l_b >= 16)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 4)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 4)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 4)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 4)] = 0;
                        l_b = (byte)(l_b & 239);
                    }
                    if (l_b >= 8)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 3)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 3)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 3)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 3)] = 0;
                        l_b = (byte)(l_b & 247);
                    }
                    if (l_b >= 4)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 2)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 2)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 2)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 2)] = 0;
                        l_b = (byte)(l_b & 251);
                    }
                    if (l_b >= 2)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 1)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 1)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 1)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 1)] = 0;
                        l_b = (byte)(l_b & 253);
                    }
                    if (l_b >= 1)
                    {
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + (l_iMaxLengthXCoordinate * 4 * 0)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 1 + (l_iMaxLengthXCoordinate * 4 * 0)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 2 + (l_iMaxLengthXCoordinate * 4 * 0)] = 0;
                        l_bPixelsArray[l_iYCoordinate * l_iMaxLengthXCoordinate * 4 * 8 + l_iXCoordinate * 4 + 3 + (l_iMaxLengthXCoordinate * 4 * 0)] = 0;
                        l_b = (byte)(l_b & 254);
                    }
                    l_iXCoordinate++;
                }
                // x counts bytes within one band and restarts at 0 for the next band, so it is the
                // byte's position inside its array.
                l_iYCoordinate++;
                l_iXCoordinate = 0;
            }
            //create 2 dimensional array
            byte[,] l_bPixelsArray2Dim = new byte[l_iMaxLengthXCoordinate, l_iYMaxLength];

            // Indexed [x, y] over the full height, including the two white bands.
            for (int i = 0; i < l_iYMaxLength; i++)
            {
                for(int j=0; j < l_iMaxLengthXCoordinate; j++)
                {
                    // The first of each pixel's 4 bytes: 0 for a set pixel, 255 for an unset one.
                    l_bPixelsArray2Dim[j, i] = l_bPixelsArray[(i * l_iMaxLengthXCoordinate + j) * 4];
                }
            }
            //Create the witeable bitmap, that is displayed to the user.
            if (a_DisplayData.Count > 0 && a_DisplayData[0].Count() > 0)
            {
                // Reached only when there is at least one band and the first band has bytes; &&
                // stops before indexing an empty list. Resolution is 24 dpi on both axes, and the
                // stride is one pixel line of W * 4 bytes.
                WriteableBitmap l_wrtblbtmp = new WriteableBitmap(l_iMaxLengthXCoordinate, l_iYMaxLength, 24, 24, PixelFormats.Bgr32, null);
                int l_iStride = l_iMaxLengthXCoordinate * 4;
                l_wrtblbtmp.WritePixels(new System.Windows.Int32Rect(0, 0, l_iMaxLengthXCoordinate, l_iYMaxLength), l_bPixelsArray, l_iStride, 0);
                return new CWriteableBitmapWithPixelsSavedInArray(l_wrtblbtmp, l_bPixelsArray, l_bPixelsArray2Dim); ;
            }
            else
            {
               // With no bands, or an empty first band, a 1 × 1 bitmap is returned with the arrays
               // as built. For an empty list W is 0, so both arrays hold no elements.
               WriteableBitmap l_wrtblbtmp = new WriteableBitmap(1,1, 24,24,PixelFormats.Bgr32, null);
               return new CWriteableBitmapWithPixelsSavedInArray(l_wrtblbtmp,l_bPixelsArray, l_bPixelsArray2Dim);               
            }
        }

        /// <summary>
        /// Splits a flat buffer into 8 rows of Length/8 bytes.
        /// </summary>
        public static CWriteableBitmapWithPixelsSavedInArray FlexPosBytesAsByteArray(byte[] a_Displaydata)
        {
            // Band i holds bytes i*n to i*n+n-1, with n = Length / 8. Integer division drops the
            // last Length % 8 bytes, so 1027 bytes give 8 bands of 128 and lose 3. Fewer than 8
            // bytes give 8 empty bands and the 1 × 1 result.
            List<byte[]> a_DiplayData = new List<byte[]>();
            for (int i = 0; i < 8; i++)
            {
                byte[] l_bInBytes = new byte[a_Displaydata.Length/8];
                for (int j = 0; j < a_Displaydata.Length / 8; j++)
                {
                    l_bInBytes[j] = a_Displaydata[i * (a_Displaydata.Length / 8) + j];
                }
                a_DiplayData.Add(l_bInBytes);
            }
            return FlexPosBytesAsListOfByteArrays(a_DiplayData);
        }
    }
}
