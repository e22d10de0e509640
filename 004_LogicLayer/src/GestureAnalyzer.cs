using TELVAREN.Tools.Maths;
using System.Collections.Generic;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
	public class GestureAnalyzer
	{
		IDictionary<int, ICanvasElement> SelectedItemList;
		IDictionary<int, EVector> StartPoints;

		public GestureAnalyzer(IDictionary<int, ICanvasElement> selectedItemList, IDictionary<int, EVector> startPoints)
		{
			SelectedItemList = selectedItemList;
			StartPoints = startPoints;
		}

		public double GetScale(int pointerId, EVector pointerPos)
		{
			int pairedPointer = FindCorrespondingPointer(pointerId);
			//if a correspondingPointer is found, use it to determine the scale
			// Scale needs a second pointer holding the same element and start points recorded for
			// both.
			if (pairedPointer >= 0 && StartPoints.ContainsKey(pointerId) && StartPoints.ContainsKey(pairedPointer))
			{
				var p0_0 = StartPoints[pointerId];
				var p1_0 = StartPoints[pairedPointer];

				var length_0 = (p0_0 - p1_0).Length;
				var length_Current = (pointerPos - p1_0).Length;

				// Below 2 units the ratio swings wildly, so 1 is returned instead; e.g. start
				// distance 50 and current 100 gives 2.
				if (length_0 > 2 && length_Current > 2)//prevent oscillation
					return length_Current / length_0;
			}
			return 1f;
		}

		public double GetAngle(int pointerId, EVector pointerPos, out EVector rotateCenter)
		{
			rotateCenter = null;
			//find corresponding Pointer
			int pairedPointer = FindCorrespondingPointer(pointerId);
			//if a correspondingPointer is found, use it to determine the angle
			if (pairedPointer >= 0 && StartPoints.ContainsKey(pointerId) && StartPoints.ContainsKey(pairedPointer))
			{
				var p0_0 = StartPoints[pointerId];
				var p1_0 = StartPoints[pairedPointer];

				//reference to the rotate center
				rotateCenter = p1_0;

				var angle0 = p1_0 - p0_0;
				var angleCurr = p1_0 - pointerPos;

				// The angle is measured from the start direction to the current direction, both
				// taken from the pivot.
				return angle0.AngleBetween(angleCurr);
			}
			return 0;
		}

		/// <summary>
		/// Find a corresponding pointer, which selected the common element
		/// </summary>
		/// <param name="pointerId"></param>
		/// <returns></returns>
		int FindCorrespondingPointer(int pointerId)
		{
			// The first other pointer on the same element wins; with three or more, the
			// dictionary's order decides which. Returns -1 when none is found.
			if (SelectedItemList.ContainsKey(pointerId) && SelectedItemList[pointerId] != null)
			{
				var value = SelectedItemList[pointerId];
				foreach (var kvp in SelectedItemList)
				{
					int id = kvp.Key;
					//if the current key is unequql to the pointerId
					//and the Value corresponds
					if (id != pointerId && kvp.Value == value)
					{
						return id;
					}

				}
			}
			return -1;
		}
	}
}
