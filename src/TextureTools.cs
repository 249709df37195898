/*
 * Extension methods that resize a texture with bilinear sampling, either cropping the source to
 * the target aspect ratio or fitting it whole inside background-coloured borders. Both read the
 * source pixels once, fill a new Color32 array row by row by mapping each target pixel back into
 * the source, and return a new Texture2D with mipmaps rebuilt.
 */
using UnityEngine;

public static class TextureTools
   {
      /// <summary>
      /// Scales so the source covers the target and centres the window, cutting off the overflow.
      /// For a 200×100 source and a 100×100 target, factor = 1 and xOffset = 50, so target columns
      /// 0..99 read source columns 50..149.
      /// </summary>
      public static Texture2D ResampleAndCrop(this Texture2D source, int targetWidth, int targetHeight)
      {
         int sourceWidth = source.width;
         int sourceHeight = source.height;
         float sourceAspect = (float)sourceWidth / sourceHeight;
         float targetAspect = (float)targetWidth / targetHeight;
         int xOffset = 0;
         int yOffset = 0;
         float factor = 1;
         // A source wider than the target lets height set the scale and crops columns equally from
         // both sides; otherwise width sets the scale and rows are cropped.
         if (sourceAspect > targetAspect)
         {
            // crop width
            factor = (float)targetHeight / sourceHeight;
            xOffset = (int)((sourceWidth - sourceHeight * targetAspect) * 0.5f);
         }
         else
         {
            // crop height
            factor = (float)targetWidth / sourceWidth;
            yOffset = (int)((sourceHeight - sourceWidth / targetAspect) * 0.5f);
         }
         Color32[] data = source.GetPixels32();
         Color32[] data2 = new Color32[targetWidth * targetHeight];
         for (int y = 0; y < targetHeight; y++)
         {
            // Maps a target row back to the source by dividing by the scale and adding the crop
            // offset; with factor 0.5, target row 3 reads source row 6.
            float tempY = y / factor + yOffset;
            int tempIndex1y = (int)tempY;
            //Clamp to maximum value - 1
            if (tempIndex1y >= sourceHeight)
            {
               tempIndex1y = sourceHeight - 1;
               tempY = tempIndex1y;
            }

            // The second sample row is clamped to the last row, so at the bottom edge both rows
            // coincide and only one row contributes.
            int tempIndex2y = tempIndex1y + 1;
            if (tempIndex2y >= sourceHeight)
            {
               tempIndex2y = sourceHeight - 1;
            }

            float deltaY = tempY - tempIndex1y;

            // Row numbers are multiplied by the width here, so adding a column later gives a flat
            // index into the row-major pixel array.
            tempIndex1y *= sourceWidth;
            tempIndex2y *= sourceWidth;

            for (int x = 0; x < targetWidth; x++)
            {
               float tempX = x / factor + xOffset;
               int tempIndex1 = (int)tempX;
               //Clamp to maximum value - 1
               if (tempIndex1 >= sourceWidth)
               {
                  tempIndex1 = sourceWidth - 1;
                  tempX = tempIndex1;
               }

               int tempIndex2 = tempIndex1 + 1;
               if (tempIndex2 >= sourceWidth)
               {
                  tempIndex2 = sourceWidth - 1;
               }

               float deltaX = tempX - tempIndex1;

               // The four samples are columns tempIndex1 and tempIndex2 on rows tempIndex1y and
               // tempIndex2y, and each weight below pairs one of them with the fractional
               // distances along the matching axes.
               Color32 topLeftPixel = data[tempIndex1 + tempIndex1y];
               Color32 topRightPixel = data[tempIndex1 + tempIndex2y];
               Color32 bottomLeftPixel = data[tempIndex2 + tempIndex1y];
               Color32 bottomRightPixel = data[tempIndex2 + tempIndex2y];

               // The weights always sum to 1; deltaX 0.25 and deltaY 0.5 give 0.375, 0.375, 0.125
               // and 0.125, weighting column tempIndex1 more.
               var tlFactor = (1f - deltaX) * (1f - deltaY);
               var trFactor = (1f - deltaX) * deltaY;
               var blFactor = deltaX * (1f - deltaY);
               var brFactor = deltaX * deltaY;

               float resultRed = topLeftPixel.r * tlFactor + topRightPixel.r * trFactor + bottomLeftPixel.r * blFactor + bottomRightPixel.r * brFactor;

               float resultGreen = topLeftPixel.g * tlFactor + topRightPixel.g * trFactor + bottomLeftPixel.g * blFactor + bottomRightPixel.g * brFactor;

               float resultBlue = topLeftPixel.b * tlFactor + topRightPixel.b * trFactor + bottomLeftPixel.b * blFactor + bottomRightPixel.b * brFactor;

               float resultAlpha = topLeftPixel.a * tlFactor + topRightPixel.a * trFactor + bottomLeftPixel.a * blFactor + bottomRightPixel.a * brFactor;

               int pixelIndex = x + y * targetWidth;

               // The cast truncates, so a blended channel of 127.9 is stored as 127.
               data2[pixelIndex].r = (byte)resultRed;
               data2[pixelIndex].g = (byte)resultGreen;
               data2[pixelIndex].b = (byte)resultBlue;
               data2[pixelIndex].a = (byte)resultAlpha;
            }
         }
         Texture2D result = new Texture2D(targetWidth, targetHeight);
         result.SetPixels32(data2);
         // Apply(true) uploads the new pixels and regenerates the mipmaps.
         result.Apply(true);
         return result;
      }

      /// <summary>
      /// Scales so the whole source fits and fills any target pixel that maps outside it with
      /// aBackground. For a 200×100 source and a 100×100 target, factor = 0.5 and yOffset = −50, so
      /// tempY = 2y − 50: rows 0..24 and 75..99 get background and rows 25..74 hold the image.
      /// </summary>
      public static Texture2D ResampleAndLetterbox(this Texture2D source, int targetWidth, int targetHeight, Color aBackground)
      {
         int sourceWidth = source.width;
         int sourceHeight = source.height;
         float sourceAspect = (float)sourceWidth / sourceHeight;
         float targetAspect = (float)targetWidth / targetHeight;
         float xOffset = 0;
         float yOffset = 0;
         float factor = 1;
         // The offsets here come out negative, which moves the sample window past the source edges
         // so the range checks below produce the borders.
         if (sourceAspect > targetAspect)
         {
            // add border in x
            factor = (float)targetWidth / sourceWidth;
            yOffset = (sourceHeight - sourceWidth / targetAspect) * 0.5f;
         }
         else
         {
            // add border in y
            factor = (float)targetHeight / sourceHeight;
            xOffset = (sourceWidth - sourceHeight * targetAspect) * 0.5f;
         }
         Color32[] data = source.GetPixels32();
         Color32[] data2 = new Color32[targetWidth * targetHeight];
         // Converted to Color32 once, outside the loops, because it is written directly into the
         // Color32 array.
         Color32 backgroundColor = aBackground;
         for (int y = 0; y < targetHeight; y++)
         {
            float tempY = y / factor + yOffset;
            int tempIndex1y = (int)tempY;
            //Take background color if sample is out of source texture
            if (tempIndex1y >= sourceHeight || tempIndex1y < 0)
            {
               int yOffset1 = y * targetWidth;
               for (int x = 0; x < targetWidth; x++)
               {
                  data2[yOffset1 + x] = backgroundColor;
               }
            }
            else
            {
               int tempIndex2y = tempIndex1y + 1;
               float deltaY = tempY - tempIndex1y;
               // Only the next row needs clamping, because the first row was already checked
               // against both bounds.
               if (tempIndex2y >= sourceHeight)
                  tempIndex2y = sourceHeight - 1;
               tempIndex1y *= sourceWidth;
               tempIndex2y *= sourceWidth;
               for (int x = 0; x < targetWidth; x++)
               {
                  int pixelIndex = x + y * targetWidth;
                  float tempX = x / factor + xOffset;
                  int tempIndex1 = (int)tempX;
                  //Take background color if sample is out of source texture
                  if (tempIndex1 >= sourceWidth || tempIndex1 < 0)
                  {
                     data2[pixelIndex] = backgroundColor;
                  }
                  else
                  {
                     int tempIndex2 = tempIndex1 + 1;
                     float deltaX = tempX - tempIndex1;
                     if (tempIndex2 >= sourceWidth)
                        tempIndex2 = sourceWidth - 1;
                     Color32 topLeftPixel = data[tempIndex1 + tempIndex1y];
                     Color32 topRightPixel = data[tempIndex1 + tempIndex2y];
                     Color32 bottomLeftPixel = data[tempIndex2 + tempIndex1y];
                     Color32 bottomRightPixel = data[tempIndex2 + tempIndex2y];

                     var tlFactor = (1f - deltaX) * (1f - deltaY);
                     var trFactor = (1f - deltaX) * deltaY;
                     var blFactor = deltaX * (1f - deltaY);
                     var brFactor = deltaX * deltaY;

                     float resultRed = topLeftPixel.r * tlFactor + topRightPixel.r * trFactor + bottomLeftPixel.r * blFactor + bottomRightPixel.r * brFactor;

                     float resultGreen = topLeftPixel.g * tlFactor + topRightPixel.g * trFactor + bottomLeftPixel.g * blFactor + bottomRightPixel.g * brFactor;

                     float resultBlue = topLeftPixel.b * tlFactor + topRightPixel.b * trFactor + bottomLeftPixel.b * blFactor + bottomRightPixel.b * brFactor;

                     float resultAlpha = topLeftPixel.a * tlFactor + topRightPixel.a * trFactor + bottomLeftPixel.a * blFactor + bottomRightPixel.a * brFactor;

                     data2[pixelIndex].r = (byte)resultRed;
                     data2[pixelIndex].g = (byte)resultGreen;
                     data2[pixelIndex].b = (byte)resultBlue;
                     data2[pixelIndex].a = (byte)resultAlpha;
                  }
               }
            }
         }
         Texture2D result = new Texture2D(targetWidth, targetHeight);
         result.SetPixels32(data2);
         result.Apply(true);
         return result;


      }
   }
