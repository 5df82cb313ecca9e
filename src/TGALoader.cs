/*
 * Reads an uncompressed 24- or 32-bit TGA image from a stream into a new Texture2D. It reads the
 * size and depth from the header and rejects other depths or too little pixel data. Each BGR(A)
 * pixel is converted to RGBA and placed in row order, and the result is uploaded with SetPixels32
 * and Apply. Disposing the reader also closes the stream passed in.
 */
using System;
using System.IO;
using UnityEngine;
public static class TGALoader
{
		public static Texture2D LoadTGA(Stream TGAStream)
		{
				using(BinaryReader r = new BinaryReader(TGAStream))
				{
					
					// Bytes 12–15 of the 18-byte TGA header hold width and height as little-endian
					// 16-bit values; the pixel depth byte follows.
					r.BaseStream.Seek (12, SeekOrigin.Begin);
					
					short width = r.ReadInt16 ();
					short height = r.ReadInt16 ();
					int bitDepth = r.ReadByte ();
					
					// Skips the image descriptor byte, so reading continues from byte 18.
					r.BaseStream.Seek (1, SeekOrigin.Current);
					
					if (bitDepth != 32 && bitDepth != 24)
					{
						throw new System.Exception("TGA texture had non 32/24 bit depth.");
					}
					
					long remainingBytes = r.BaseStream.Length - r.BaseStream.Position;
					// The long cast keeps the byte count from overflowing int for large sizes.
					// Example: a 4×2 image at 24 bits needs 24 remaining bytes.
					if (width <= 0 || height <= 0 || remainingBytes < (long)width * height * (bitDepth / 8))
					{
						throw new System.Exception("TGA texture had invalid dimensions.");
					}
					
					Texture2D tex = new Texture2D (width, height);
					Color32[] pulledColors = new Color32[width * height];
					
					int numPixels = width*height;
				
					if (bitDepth == 32)
					{
						for (int i = 1; i <= height; i++)
						{			
							for (int j = 0; j < width; j++) 
							{
									byte blue = r.ReadByte ();
									byte green = r.ReadByte ();
									byte red = r.ReadByte ();
									byte alpha = r.ReadByte ();
									
									// With width 4 and height 2, row i=1 fills indices 4..7 and
									// row i=2 fills 0..3. The first row read lands in the last
									// array row, which SetPixels32 treats as the top of the
									// texture.
									int pixelIndex = (numPixels - (i*width)) + j;
									
									// TGA stores bytes as B, G, R, A.
									pulledColors[pixelIndex] =  new Color32(red, green, blue, alpha); 
							
							}
							
					
						}
						
					}
					else if (bitDepth == 24)
					{
						
						for (int i = 1; i <= height; i++)
						{			
							for (int j = 0; j < width; j++) 
							{
									byte blue = r.ReadByte ();
									byte green = r.ReadByte ();
									byte red = r.ReadByte ();
									
									int pixelIndex = (numPixels - (i*width)) + j;
									// 24-bit pixels have no alpha byte, so every one is made
									// opaque.
									pulledColors[pixelIndex] =  new Color32(red, green, blue, 255); 
								
							}	
					
						}
						
						
						
					}
					else
					{
						throw new System.Exception("TGA texture had non 32/24 bit depth.");		
					}
		
				
					
					tex.SetPixels32(pulledColors);
					tex.Apply();
				return tex;
				}
		}
}
