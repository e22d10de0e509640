/*
 * Converts colours and points between the application's EColor and EVector types and Gdk or Cairo
 * types, and formats an EColor as a hex colour string. Where null is handled, it falls back to
 * black or to the origin.
 */
using System;
using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using Gdk;
using Point = Gdk.Point;
using ComponentLayer;

namespace TELVAREN
{
	public static class Converter
	{
		public static Color Convert(EColor brush)
		{
			if (brush != null)
			{
				Color color = new Color((byte)brush.R, (byte)brush.G, (byte)brush.B);
				// The colour is allocated in the system colormap before it is returned; a null
				// brush gives black without any allocation.
				Colormap.System.AllocColor(ref color, true, true);
				return color;
			}
			return new Color(0, 0, 0);
		}
		// converts to Cairo Colors
		public static Cairo.Color ConvertCairo(EColor brush)
		{
			if (brush != null)
			{
				double factor = 1.0 / 255.0;
				return new Cairo.Color((brush.R * factor), (brush.G * factor), (brush.B * factor), (brush.A * factor));
			}
			// A null brush maps to black with alpha 0.
			return new Cairo.Color(0, 0, 0, 0);
		}
		public static Cairo.Color ConverttoCairo(double A, double R, double G, double B)
		{
			// Expects 16-bit channels (0-65535): 65535 gives 1.0.
			double factor = 1.0 / 65535.0;
			return new Cairo.Color((R * factor), (G * factor), (B * factor), (A * factor));
		}
		public static EColor Convert(Color brush)
		{
			// Gdk channels are 16-bit: 65535 becomes 255, and 32768 becomes 127 because the cast
			// truncates 127.5; alpha is always 255.
			double factor = 255.0 / 65535;
			return new EColor(255, (byte)(brush.Red * factor), (byte)(brush.Green * factor), (byte)(brush.Blue * factor));
		}
		public static EColor ConverttoEcolor(Cairo.Color brush)
		{
			// Cairo channels run from 0.0 to 1.0, so 1.0 gives 255.
			double factor = 255;
			return new EColor((byte)(brush.A * factor), (byte)(brush.R * factor), (byte)(brush.G * factor), (byte)(brush.B * factor));
		}
		public static EVector Convert(Point point)
		{
			return new EVector(point.X, point.Y);
		}

		public static Point Convert(EVector point)
		{
			if (point == null) point = new EVector(0, 0);
			return new Point((int)point.X, (int)point.Y);
		}
		//Points to cairo Point
		public static Cairo.PointD ConvertCairo(EVector point)
		{
			if (point == null) point = new EVector(0, 0);
			return new Cairo.PointD(point.X,point.Y);
		}
		//Points to cairo Points
		public static List<Cairo.PointD> ConvertCairo(List<EVector> points)
		{
			List<Cairo.PointD> _Points = new List<Cairo.PointD>();
			foreach (EVector p in points)
			{
				// Coordinates are truncated to int before becoming PointD, so 3.7 becomes 3,
				// unlike the single-point overload, which keeps fractions.
				_Points.Add(new Cairo.PointD((int)p.X,(int)p.Y));
			}
			return _Points;
		}
		//Points to Points
		public static Point[] Convert(List<EVector> points)
		{
			Point[] _Points = new Point[points.Count];
			for (int i = 0; i < _Points.Length; i++)
			{
				EVector p = points[i];
				_Points[i] = new Point((int)p.X, (int)p.Y);
			}
			return _Points;
		}
		public static string ConverttoHexaDecimal(EColor col)
		{
			// Each channel becomes two digits from its quotient and remainder by 16: R 200 gives
			// 12 and 8, so "C8". Alpha is left out.
			return "#" + GetHex(col.R / 16) + GetHex(col.R % 16) + GetHex(col.G / 16) + GetHex(col.G % 16) + GetHex(col.B / 16) + GetHex(col.B % 16);
		}
		private static string GetHex(int num)
		{
			// Values outside 0 to 15 match no case, so no digit is produced for them.
			string hex = "";
			switch (num)
			{
				case 0: hex = "0"; break;
				case 1: hex = "1"; break; 
				case 2: hex = "2"; break;
				case 3: hex = "3"; break;
				case 4: hex = "4"; break;
				case 5: hex = "5"; break;
				case 6: hex = "6"; break;
				case 7: hex = "7"; break;
				case 8: hex = "8"; break;
				case 9: hex = "9"; break;
				case 10: hex = "A"; break;
				case 11: hex = "B"; break;
				case 12: hex = "C"; break;
				case 13: hex = "D"; break;
				case 14: hex = "E"; break;
				case 15: hex = "F"; break;
			}
			return hex;
		}
	}
}
