/*
 * Draws arrows from a pointer drag when enabled, and otherwise passes pointer events to the
 * wrapped selection layer. PointerDown builds a group of strokes and adds it to the container. The
 * group holds one shaft stroke for straight lines or two for bent ones, plus two head lines for
 * each arrow end. PointerMove and PointerUp then reshape those strokes through UpdateArrow. The
 * fields Start, Arrow and the stroke references carry one drag's state across the down, move and
 * up calls. PointerUp corrects the strokes and clears every reference, ready for the next drag.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using ComponentLayer;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;

namespace LogicLayer
{
	public class ArrowLayer : SelectionLayerDecorator, IArrowLayer, IEnable
	{
		#region IArrowLayer Members

		public bool IsEnabled { get; set; }
		public ArrowEnds Ends { get; set; }
		public LineType Type { get; set; }

		#endregion

		/// <summary>
		/// Point where the drag began; it is the shaft's first point and the tip of any start head.
		/// </summary>
		private EVector Start;
		private IElementGroup Arrow;
		private IStrokeElement ArrowLine11, ArrowLine12, ArrowLine21, ArrowLine22;
		private IStrokeElement CurrentStroke1, CurrentStroke2;

		private IFactory Factory;
		private IContainer Container;

		public ArrowLayer(ISelectionLayer selection, IFactory factory, IContainer container)
			: base(selection)
		{
			this.IsEnabled = false;
			this.Factory = factory;
			this.Container = container;
		}

		#region IActionLayer Members
		/// <summary>
		/// Each line is created with both points at Start, so the arrow begins with zero length and
		/// takes shape as the pointer moves.
		/// </summary>
		public override void PointerDown(int id, EVector p, object source)
		{
			if (IsEnabled == true)
			{
				Start = p;
				IsDown = true;

				Arrow = new ElementGroup();

				if ((Type == LineType.Straight) || (Type == LineType.Bent))
				{
					CurrentStroke1 = CreateLine();
					Arrow.Add(CurrentStroke1);
				}

				if (Type == LineType.Bent)
				{
					CurrentStroke2 = CreateLine();
					Arrow.Add(CurrentStroke2);
				}

				if (Ends != ArrowEnds.None)
				{
					if ((Ends == ArrowEnds.Both) || (Ends == ArrowEnds.Start))
					{
						ArrowLine11 = CreateLine();
						ArrowLine12 = CreateLine();
						Arrow.Add(ArrowLine11);
						Arrow.Add(ArrowLine12);
					}

					if ((Ends == ArrowEnds.Both) || (Ends == ArrowEnds.End))
					{
						ArrowLine21 = CreateLine();
						ArrowLine22 = CreateLine();
						Arrow.Add(ArrowLine21);
						Arrow.Add(ArrowLine22);
					}
				}

				// Every stroke gets no fill and the current stroke colour and thickness from
				// Settings; nested groups are skipped.
				Arrow.Execute(
					e =>
					{
						if (!(e is IElementGroup))
						{
							e.Fill = null;
							e.Stroke = LogicLayer.Data.Settings.Instance.Stroke;
							e.StrokeThickness = LogicLayer.Data.Settings.Instance.StrokeThickness;
						}
					}, false, false);

				Container.Add(Arrow);

				// The Start update carries the new group, while the later Change and Finish
				// updates carry no element.
				OnActionUpdate(ActionType.Arrow, ActionState.Start, Arrow);
				return;
			}
			base.PointerDown(id, p, source);
		}

		public override void PointerMove(int id, EVector p, object source)
		{
			if ((IsEnabled == true) && (IsDown))
			{
				UpdateArrow(p);
				this.OnActionUpdate(ActionType.Arrow, ActionState.Change);
				return;
			}
			base.PointerMove(id, p, source);
		}

		public override void PointerUp(int id, EVector p, object source)
		{
			// This checks Arrow rather than IsDown, so an up event with no arrow in progress falls
			// through to the base layer.
			if ((IsEnabled == true) && (Arrow != null))
			{
				UpdateArrow(p);
				CorrectArrow();
				OnActionUpdate(ActionType.Arrow, ActionState.Finish);
				// Clearing these makes UpdateArrow return early until the next PointerDown builds
				// a new group.
				CurrentStroke1 = null;
				CurrentStroke2 = null;
				ArrowLine11 = null;
				ArrowLine12 = null;
				ArrowLine21 = null;
				ArrowLine22 = null;
				Arrow = null;
				return;
			}
			base.PointerUp(id, p, source);
		}
		#endregion

		/// <summary>
		/// The stroke is given two points so that indices 0 and 1 exist for UpdateArrow to
		/// overwrite.
		/// </summary>
		private IStrokeElement CreateLine()
		{
			IStrokeElement line = Factory.NewStroke();
			line.Add(Start.Clone);
			line.Add(Start.Clone);
			return line;
		}

		private void UpdateArrow(EVector p)
		{
			if (Arrow == null)
				return;
			// With a type other than Straight or Bent and no ends, the group is empty and nothing
			// is updated.
			if (Arrow.Children.Count > 0)
			{
				switch (Type)
				{
					case LineType.Straight:
						CurrentStroke1[1] = p;
						break;
					case LineType.Bent:
						// A bent line runs horizontally from Start to the corner (p.X, Start.Y),
						// then vertically to p. For example, with Start (0,0) and p (40,30), the
						// legs are (0,0)-(40,0) and (40,0)-(40,30).
						CurrentStroke1[1] = new EVector(p.X, Start.Y);
						CurrentStroke2[0] = new EVector(p.X, Start.Y);
						CurrentStroke2[1] = new EVector(p.X, p.Y);
						break;
				}

				if (Ends != ArrowEnds.None)
				{
					// Scales the direction vector so each head line is 15 units long; e.g. a
					// 60-unit drag gives d = 0.25.
					double d = HeadScale(Start.Sub(p));
					switch (Type)
					{
						case LineType.Straight:
							if ((Ends == ArrowEnds.Start) || (Ends == ArrowEnds.Both))
							{
								// Both head lines leave the tip along the shaft, turned 30 degrees
								// each way, so the head opens toward the line.
								EVector h = (p - Start).Rotate(-30) * d + Start;
								EVector h2 = (p - Start).Rotate(30) * d + Start;
								ArrowLine11[0] = Start.Clone;
								ArrowLine11[1] = h.Clone;
								ArrowLine12[0] = Start.Clone;
								ArrowLine12[1] = h2.Clone;
							}
							if ((Ends == ArrowEnds.End) || (Ends == ArrowEnds.Both))
							{
								EVector h = (Start - p).Rotate(-30) * d + p;
								EVector h2 = (Start - p).Rotate(30) * d + p;
								ArrowLine21[0] = p.Clone;
								ArrowLine21[1] = h.Clone;
								ArrowLine22[0] = p.Clone;
								ArrowLine22[1] = h2.Clone;
							}
							break;
						case LineType.Bent:
							{
								if ((Ends == ArrowEnds.Start) || (Ends == ArrowEnds.Both))
								{
									// For bent lines the start head follows the horizontal leg, so
									// its length is recomputed.
									EVector h = (new EVector(p.X, Start.Y)).Sub(Start);
									d = HeadScale(h);
									EVector h2 = h.Rotate(30) * d + Start;
									EVector h3 = h.Rotate(-30) * d + Start;
									ArrowLine11[0] = Start.Clone;
									ArrowLine11[1] = h2.Clone;
									ArrowLine12[0] = Start.Clone;
									ArrowLine12[1] = h3.Clone;
								}
								if ((Ends == ArrowEnds.End) || (Ends == ArrowEnds.Both))
								{
									// The end head follows the vertical leg. Turning it by 150
									// degrees points the head lines back from p. In the example, h
									// is (0,30), d is 0.5 and each head line is 15 long.
									EVector h = p.Sub(new EVector(p.X, Start.Y));
									d = HeadScale(h);
									EVector h2 = h.Rotate(150) * d + p;
									EVector h3 = h.Rotate(-150) * d + p;
									ArrowLine21[0] = p.Clone;
									ArrowLine21[1] = h2.Clone;
									ArrowLine22[0] = p.Clone;
									ArrowLine22[1] = h3.Clone;
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// The factor that makes a head line 15 units long along the leg given; a leg with no
		/// length has a head with none either.
		/// </summary>
		private static double HeadScale(EVector leg)
		{
			return leg.Length > 0 ? 15 / leg.Length : 0;
		}

		/// <summary>
		/// Each child is cast to a stroke; every child was made by CreateLine, and each is passed
		/// to StrokeLayer.CorrectStroke.
		/// </summary>
		private void CorrectArrow()
		{
			if (Arrow.Children.Count > 0)
			{
				foreach (ICanvasElement stroke in Arrow.Children)
				{
					StrokeLayer.CorrectStroke((IStrokeElement)stroke);
				}
			}
		}
	}
}
