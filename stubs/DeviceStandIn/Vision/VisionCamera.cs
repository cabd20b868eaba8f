// Stand-in for the vision server: one camera, its resolution and its last image (grey pixels, sent as a BMP).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DeviceStandIn.Vision
{
	public sealed class VisionCamera
	{
		public static readonly string[] Resolutions = { "640x480", "1280x960" };

		public int Number { get; }
		public string Name { get; }
		public string Alias { get; set; } = string.Empty;
		public int ResolutionIndex { get; set; }
		public double MMPerPixel { get; } = 0.1;
		public int Width => int.Parse(Resolutions[ResolutionIndex].Split('x')[0]);
		public int Height => int.Parse(Resolutions[ResolutionIndex].Split('x')[1]);
		/// <summary>The last image, one grey byte per pixel; null until the camera acquired one.</summary>
		public byte[] Pixels { get; set; }
		/// <summary>How the image is shown: as taken, or thresholded.</summary>
		public Func<byte, byte> Display { get; set; } = p => p;

		public VisionCamera(int number)
		{
			Number = number;
			Name = "Camera" + number;
		}

		/// <summary>"number|name|width|height|mm per pixel x|mm per pixel y|alias", as the client reads system.cameras.</summary>
		public string Entry => string.Join("|", Number, Name, Width, Height, MMPerPixel.ToString(VisionProject.Invariant), MMPerPixel.ToString(VisionProject.Invariant), Alias);

		/// <summary>"name|alias|number|type|resolution,resolution|selected index", as the client reads system.scancameras.</summary>
		public string ScanEntry => string.Join("|", Name, Alias, Number, "GigE", string.Join(",", Resolutions), ResolutionIndex);

		/// <summary>Takes a uniform image of the given grey level.</summary>
		public void Acquire(int grey)
		{
			Pixels = Enumerable.Repeat((byte)Math.Max(0, Math.Min(255, grey)), Width * Height).ToArray();
			Display = p => p;
		}

		/// <summary>The image as an 8 bit grey BMP; empty when none was acquired.</summary>
		public byte[] Bitmap()
		{
			if (Pixels == null)
				return new byte[0];
			int stride = (Width + 3) & ~3;
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream, Encoding.ASCII))
			{
				int offset = 14 + 40 + 256 * 4;
				writer.Write((byte)'B');
				writer.Write((byte)'M');
				writer.Write(offset + stride * Height);
				writer.Write(0);
				writer.Write(offset);
				writer.Write(40);
				writer.Write(Width);
				writer.Write(Height);
				writer.Write((short)1);
				writer.Write((short)8);
				writer.Write(0);
				writer.Write(stride * Height);
				writer.Write(2835);
				writer.Write(2835);
				writer.Write(256);
				writer.Write(0);
				for (int i = 0; i < 256; i++)
					writer.Write(i | i << 8 | i << 16);
				byte[] row = new byte[stride];
				for (int y = Height - 1; y >= 0; y--)
				{
					for (int x = 0; x < Width; x++)
						row[x] = Display(Pixels[y * Width + x]);
					writer.Write(row);
				}
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
