/*
 * Turns a canvas element into strokes, which are lists of points, and passes them to a subclass
 * that returns recognised text lines. For a group, each stroke element in it adds one stroke, with
 * every point mapped through that stroke's Transform; any other element's Points are used as they
 * are. One subclass encodes the strokes as a command string, sends it to a native library and
 * splits the reply on newlines.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using System.Runtime.InteropServices;
using ComponentLayer.Elements;

namespace LogicLayer
{
	/// <summary>
	/// Interface for interchanging handwriting recognition solutions
	/// </summary>
	public abstract class IHandwritingRecognition
	{
		public abstract string[] Recognise(List<List<EVector>> points);

		public virtual string[] Recognise(ICanvasElement element)
		{
			var strokes = new List<List<EVector>>();
			if (element is IElementGroup)
				element.Execute(args =>
				{
					if (args is IStrokeElement)
					{
						var points = (args as IStrokeElement).Points;
						var list = new List<EVector>();
						strokes.Add(list);
						foreach (var point in points)
						{
							list.Add(args.Transform.Transform(point));
						}
					}
				}
					, false, false);
			else
				strokes.Add((element as IStrokeElement).Points);

			return Recognise(strokes);
		}
	}

	public class Ink2TextHandwritingRecognition : IHandwritingRecognition
	{
		[DllImport("reco", EntryPoint = "recognise")]
		static extern int recognise(char[] points, System.IntPtr result);

		public override string[] Recognise(List<List<EVector>> points)
		{
			string param = "recognise ";
			for (int i = 0; i < points.Count; i++)
			{
				for (int j = 0; j < points[i].Count; j++)
				{
					string letter = "L";
					if (j == 0)
					{
						letter = "M";
					}
					// Each stroke starts with "M", then "L" for every further point, and
					// coordinates are cut to ints, so (1.7,2),(3,4) gives "M1,2L3,4".
					param += letter + ((int)points[i][j].X).ToString() + "," + ((int)points[i][j].Y).ToString();
				}
			}

			System.Console.WriteLine(param);

			// The native call writes its reply into this 1000-byte buffer, which is freed once the
			// reply has been copied into a string.
			System.IntPtr result = Marshal.AllocHGlobal(1000);
			int error = recognise(param.ToCharArray(), result);
			var str = Marshal.PtrToStringAnsi(result);
			Marshal.FreeHGlobal(result);
			// A nonzero return code, or a reply containing "RecognizerContext", counts as a
			// failure.
			if (error != 0 || str.Contains("RecognizerContext"))
			{
				throw new System.ApplicationException("Error with Recognitionserver: " + str);
			}

			return str.Split('\n');
		}
	}

	public class MyScriptCDKHandwritingRecognition : IHandwritingRecognition
	{
		[DllImport("myscriptcdk", EntryPoint = "recognize")]
		static extern int recognize(char[] points, System.Text.StringBuilder result);

		public override string[] Recognise(List<List<EVector>> points)
		{
			return null;
		}
	}
}
