/*
 * Shows an on-screen ruler over a selection layer that can be moved, rotated and stretched, and
 * that draws straight strokes along its edge. It takes pointer events aimed at its own elements
 * and passes all others to the wrapped layer. Enabling it runs Init, which rebuilds the group Full
 * with the body, control icons, the drawing strip, the tick marks and the angle readout.
 * PointerDown picks a mode by hit test, PointerMove applies it and moves Start to the current
 * point, and PointerUp clears the mode. The tick methods share UnitSpan, Num, SegmentLineCount,
 * RulerEnd and NegEnd, so the Create and Scale methods for a unit must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;

namespace LogicLayer
{
	/// <summary>
	/// An ISelectionLayer decorator to add the ruler.
	/// </summary>
	public class RulerLayer : SelectionLayerDecorator, IEnable
	{
		#region Fields

		bool _IsEnabled;
		/// <summary>
		/// Holds every element of the ruler; translating or rotating its transform moves the whole
		/// ruler at once.
		/// </summary>
		ElementGroup Full;

		IImageElement CloseIcon;
		IImageElement RotateIcon;
		IImageElement ScaleIcon;
		IImageElement BaseIcon;
		IImageElement UnitSettingsIcon;

		/// <summary>
		/// At most one of these four mode flags is set by a PointerDown, because its hit tests form
		/// an else-if chain; PointerUp clears all four.
		/// </summary>
		bool IsScaling;
		bool IsRotating;
		bool IsMoving;
		bool IsDraw;
		bool CloseIconPressed;
		/// <summary>
		/// Last pointer position; PointerDown sets it, and each handled PointerMove resets it, so
		/// every move works on the step since the previous event.
		/// </summary>
		EVector Start;

		ITextElement Text;
		IStrokeElement RulerStroke;
		IPolygonElement BodyRect;
		IPolygonElement Line;
		IPolygonElement Outer;
		IEllipseElement RotateEllipse;
		IEllipseElement ScaleEllipse;
		IEllipseElement UnitSettingsEllipse;
		/// <summary>
		/// Maps each labelled major tick line to its label, so that shrinking in mm or inch can
		/// tell whether removing the last line also removes a label.
		/// </summary>
		Dictionary<IPolygonElement, ITextElement> TextBuffer;
		/// <summary>
		/// Sum of all rotation steps; scaling uses it to turn the drag vector back into the ruler's
		/// own direction.
		/// </summary>
		double FullAngle;

		IPolygonElement AngleBG;
		/// <summary>
		/// Rotation shown to the user, kept in the range -180 to 180 by ManagedDisplayAngle.
		/// </summary>
		double DisplayAngle;
		ITextElement TextAngle;

		/// <summary>
		/// Value of the next label; it is the number of labels placed so far in the current unit.
		/// </summary>
		int Num;
		/// <summary>
		/// Local x offset of the next tick, measured from the first tick at local x = 10.
		/// </summary>
		double UnitSpan;
		/// <summary>
		/// Minor ticks placed since the last labelled tick; the mm and inch scale methods use it to
		/// continue the tick pattern.
		/// </summary>
		int SegmentLineCount;

		/// <summary>
		/// Right edge of the body at the start of a stretch, or after the last shrink; used to work
		/// out how many ticks to add.
		/// </summary>
		double RulerEnd;
		/// <summary>
		/// Right edge of the body after ticks were last added; used to work out how many ticks to
		/// remove.
		/// </summary>
		double NegEnd;

		/// <summary>
		/// Selected unit; PointerMove tests Iscm first, then Ismm, then Isinch.
		/// </summary>
		public bool Ismm;
		public bool Iscm;
		public bool Isinch;

		IEllipseElement DebugE;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Switches on or off the ruler in the CAD space.
		/// </summary>
		/// <value>Whether the ruler is or is not active.</value>
		public bool IsEnabled
		{
			// If Full exists, enabling rebuilds the whole ruler through Init before showing it,
			// while disabling only hides it.
			get { return _IsEnabled; }
			set
			{
				_IsEnabled = value;
				if (Full != null)
				{
					if (value) { Init(); }
					Full.IsVisible = value;
					OnActionUpdate(ActionType.Ruler, ActionState.Change);
				}
			}
		}
		public IFactory InnerFactory
		{
			get;
			set;
		}
		public IProject InnerProject
		{
			get;
			set;
		}
		/// <summary>
		/// Opened on release over the unit button; its Type is read as soon as Open returns.
		/// </summary>
		public IRulerUnitDialog Dialog;
		/// <summary>
		/// Tick lines and labels now on the ruler, in order from left to right; shrinking always
		/// removes the last entry.
		/// </summary>
		List<IPolygonElement> Lines = new List<IPolygonElement>();
		List<ITextElement> Texts = new List<ITextElement>();

		#endregion Properties

		/// <summary>
		/// Constructs a ruler attached to a selection layer.
		/// </summary>
		/// <param name="selection">Is a Selection Layer Decorator.</param>
		/// <param name="factory">Is a Factory Interface.</param>
		/// <param name="dialog">Is a Ruler's dialog window Interface.</param>
		/// <param name="project">Is a Project Interface.</param>
		public RulerLayer(ISelectionLayer selection, IFactory factory, IRulerUnitDialog dialog, IProject project)
			: base(selection)
		{
			InnerFactory = factory;
			InnerProject = project;
			Dialog = dialog;
			Full = new ElementGroup();
			// Full already exists at this point, so the setter hides it and raises a change
			// without building any ruler elements.
			IsEnabled = false;
		}

		/// <summary>
		/// Initializes the ruler in CAD space.
		/// </summary>
		private void Init()
		{
			// Clearing first lets a re-enable rebuild the ruler without stacking a second copy of
			// every element.
			Full.Clear();
			FullAngle = 0;
			DisplayAngle = 0;
			// Init always starts in centimetres; Ismm and Isinch keep their old values, but Iscm
			// is tested first when stretching.
			Iscm = true;
			// Resets the tick counters and empties Lines and Texts, so the centimetre build below
			// starts again from tick 0.
			RulerUnitChangedInitializer();

			TextBuffer = new Dictionary<IPolygonElement, ITextElement>();

			// Body is 525 by 85 local units; tick counts and control positions below are worked
			// out from these corners.
			BodyRect = InnerFactory.NewPolygon();
			BodyRect.AddPoint(new EVector(0, 0));
			BodyRect.AddPoint(new EVector(525, 0));
			BodyRect.AddPoint(new EVector(525, 85));
			BodyRect.AddPoint(new EVector(0, 85));
			BodyRect.StrokeThickness = 1;
			BodyRect.Stroke = EColor.Black;
			BodyRect.Fill = new EColor(200, 240, 240, 240);
			Full.Add(BodyRect);

			AddControlsToRuler();

			// Thin strip above the body, the same width, from y = 0 up to y = -85 / 4.5 (about
			// -18.9). Pressing here starts a stroke along the top edge.
			Outer = InnerFactory.NewPolygon();
			Outer.AddPoint(BodyRect[0].Clone);
			Outer.AddPoint(BodyRect[1].Clone);
			Outer.AddPoint(new EVector(BodyRect[1].X, -BodyRect[2].Y / 4.5));
			Outer.AddPoint(new EVector(BodyRect[0].X, -BodyRect[2].Y / 4.5));
			Full.Add(Outer);

			DebugE = InnerFactory.NewEllipse();
			DebugE.RadiusX = 5;
			DebugE.RadiusY = 5;
			DebugE.Stroke = EColor.Orange;
			DebugE.StrokeThickness = 4;
			DebugE.Fill = EColor.Green;

			// Needs BodyRect to be finished, because the number of ticks comes from its width.
			CreateRulerinCentimeterUnit();
			UpdateLabels();

			#region AngleDisplay
			AngleBG = InnerFactory.NewPolygon();
			AngleBG.AddPoint(new EVector(0, 0));
			AngleBG.AddPoint(new EVector(65, 0));
			AngleBG.AddPoint(new EVector(65, 40));
			AngleBG.AddPoint(new EVector(0, 40));
			AngleBG.StrokeThickness = 1;
			AngleBG.Stroke = EColor.Black;
			AngleBG.Fill = new EColor(200, 255, 255, 255);
			// Angle box placed at (345, 40), then scaled by half about that corner, so it appears
			// as 32.5 by 20.
			AngleBG.Transform = (new ETransform()).DoTranslate(345, 40).DoScale(0.5, 0.5, new EVector(345, 40));
			Full.Add(AngleBG);


			TextAngle = InnerFactory.NewText();
			TextAngle.Text = System.Convert.ToString(DisplayAngle);
			TextAngle.Stroke = new EColor(255, 0, 0, 0);
			TextAngle.StrokeThickness = 1;
			TextAngle.PointSize = 10;
			TextAngle.FontFamily = "Sans Serif";
			TextAngle.Transform.DoTranslate(new EVector(350, 43));
			Full.Add(TextAngle);
			#endregion AngleDisplay

			// The group goes onto the top panel and is then offset to (400, 300) in one move.
			InnerProject.AddToTopPanel(Full);

			Full.Transform.DoTranslate(400, 300);

			// Every child except nested groups is invalidated, so the new ruler is drawn at once.
			foreach (ICanvasElement e in Full.Children)
			{
				if (e != null)
					if (!(e is IElementGroup))
						e.Invalidate();
			}
		}

		/// <summary>
		/// Accesses the list of dimensions in CAD space which need to be cleaned.
		/// </summary>
		private void RulerUnitChangedInitializer()
		{
			// Zeroing these counters makes the next Create method place its first tick at local x
			// = 10 with label 0.
			UnitSpan = 0;
			Num = 0;
			RulerEnd = 0;
			NegEnd = 0;
			SegmentLineCount = 0;
			// Only tick lines and labels are taken out of Full; the body, controls and angle
			// display stay.
			foreach (IPolygonElement e in Lines)
			{
				Full.Remove(e);
			}
			foreach (ITextElement e in Texts)
			{
				Full.Remove(e);
			}
			Lines.Clear();
			Texts.Clear();
		}

		/// <summary>
		/// Adds the controls to the ruler.
		/// </summary>
		private void AddControlsToRuler()
		{
			// Each control is a radius-15 ellipse with a half-size icon offset by (3, 3). The
			// ellipses sit at x = 405 (unit), 444 (rotate) and 482 (scale), y = 35. PointerMove
			// moves each of them when the ruler is stretched, so any new control must be added
			// there as well.
			RotateEllipse = InnerFactory.NewEllipse();
			RotateEllipse.RadiusX = 15;
			RotateEllipse.RadiusY = 15;
			RotateEllipse.Stroke = new EColor(200, 218, 165, 32);
			RotateEllipse.StrokeThickness = 4;
			RotateEllipse.Fill = new EColor(200, 220, 230, 240);
			RotateEllipse.Transform.DoTranslate(444, 35);

			RotateIcon = InnerFactory.NewImage("res/rotateicon.png");
			RotateIcon.Transform = (new ETransform()).DoTranslate(447, 38).DoScale(0.5, 0.5, new EVector(447, 38));

			ScaleEllipse = InnerFactory.NewEllipse();
			ScaleEllipse.RadiusX = 15;
			ScaleEllipse.RadiusY = 15;
			ScaleEllipse.Stroke = new EColor(200, 218, 165, 32);
			ScaleEllipse.StrokeThickness = 4;
			ScaleEllipse.Fill = new EColor(200, 220, 230, 240);
			ScaleEllipse.Transform.DoTranslate(482, 35);

			ScaleIcon = InnerFactory.NewImage("res/scale_leftright.png");
			ScaleIcon.Transform = (new ETransform()).DoTranslate(485, 38).DoScale(0.5, 0.5, new EVector(485, 38));

			UnitSettingsEllipse = InnerFactory.NewEllipse();
			UnitSettingsEllipse.RadiusX = 15;
			UnitSettingsEllipse.RadiusY = 15;
			UnitSettingsEllipse.Stroke = new EColor(200, 218, 165, 32);
			UnitSettingsEllipse.StrokeThickness = 4;
			UnitSettingsEllipse.Fill = new EColor(200, 220, 230, 240);
			UnitSettingsEllipse.Transform.DoTranslate(405, 35);

			UnitSettingsIcon = InnerFactory.NewImage("res/Select_Unit.png");
			UnitSettingsIcon.Transform = (new ETransform()).DoTranslate(408, 38).DoScale(0.5, 0.5, new EVector(408, 38));

			// Base and close icons sit near the bottom-right corner; the close icon is scaled to
			// 0.4 about (503, 78).
			BaseIcon = InnerFactory.NewImage("res/Glossybg.png");
			BaseIcon.Transform = (new ETransform()).DoTranslate(497, 72).DoScale(0.5, 0.5, new EVector(497, 72));

			CloseIcon = InnerFactory.NewImage("res/closeicon.png");
			CloseIcon.Transform = (new ETransform()).DoTranslate(503, 78).DoScale(0.4f, 0.4f, new EVector(503, 78));

			Full.Add(RotateEllipse);
			Full.Add(RotateIcon);
			Full.Add(ScaleEllipse);
			Full.Add(ScaleIcon);
			Full.Add(BaseIcon);
			Full.Add(CloseIcon);
			Full.Add(UnitSettingsEllipse);
			Full.Add(UnitSettingsIcon);
		}

		/// <summary>
		/// Creates the ruler in centimeter unit.
		/// </summary>
		private void CreateRulerinCentimeterUnit()
		{
			// Convert.ToInt16 rounds to the nearest integer. For the 525-wide body, (525 - 10) /
			// 33 = 15.6 gives 16 ticks at x = 10, 43, ..., 505, labelled 0 to 15. UnitSpan ends at
			// 528 and Num at 16.
			int k = System.Convert.ToInt16((BodyRect[1].X - BodyRect[0].X - 10) / 33);
			for (int i = 0; i < k; i++)
			{
				Line = InnerFactory.NewPolygon();
				Line.AddPoint(new EVector(0, 0));
				Line.AddPoint(new EVector(0, 14));
				Line.StrokeThickness = 1;
				Line.Stroke = new EColor(255, 0, 0, 0);
				// The tick's local offset is applied first, then the body's translation, rotation
				// and scale are composed on top.
				Line.Transform.DoTranslate(new EVector(10 + UnitSpan, 0));
				Full.Add(Line);
				Lines.Add(Line);
				Line.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);

				Text = InnerFactory.NewText();
				Text.Text = System.Convert.ToString(Num);
				Text.Stroke = new EColor(255, 0, 0, 0);
				Text.StrokeThickness = 1;
				Text.PointSize = 8;
				// Label sits 2 units left of its tick and 18 down, just below the 14-long tick.
				Text.Transform.DoTranslate(new EVector(8 + UnitSpan, 18));
				Full.Add(Text);
				Texts.Add(Text);
				Text.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);
				UnitSpan += 33.0;
				Num++;
			}
		}

		/// <summary>
		/// Creates the ruler in milimeter unit.
		/// </summary>
		private void CreateRulerinMilimeterUnit()
		{
			// (525 - 27) / 3.3 = 150.9 rounds to 151 ticks spaced 3.3 apart, so ten ticks span the
			// same 33 units as one centimetre tick.
			int k = System.Convert.ToInt16((BodyRect[1].X - BodyRect[0].X - 27) / 3.3);
			for (int i = 0; i < k; i++)
			{
				Line = InnerFactory.NewPolygon();
				Line.AddPoint(new EVector(0, 0));
				// Every tenth tick is long and labelled Num * 10 (0, 10, ..., 150). Every fifth
				// tick is 10 long and the rest are 6. Since i = 150 is a major tick,
				// SegmentLineCount ends at 0.
				if (i % 10 == 0)
				{
					Line.AddPoint(new EVector(0, 14));
					Text = InnerFactory.NewText();
					Text.Text = System.Convert.ToString(Num * 10);
					Text.Stroke = new EColor(255, 0, 0, 0);
					Text.StrokeThickness = 1;
					Text.PointSize = 8;
					Text.Transform.DoTranslate(new EVector(7 + UnitSpan, 18));
					Text.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);
					Full.Add(Text);
					Texts.Add(Text);
					if (TextBuffer.ContainsKey(Line))
					{
						TextBuffer[Line] = Text;
					}
					else
					{
						TextBuffer.Add(Line, Text);
					}
					Num++;
					SegmentLineCount = 0;
				}
				else if (i % 5 == 0)
				{
					Line.AddPoint(new EVector(0, 10));
					SegmentLineCount++;
				}
				else
				{
					Line.AddPoint(new EVector(0, 6));
					SegmentLineCount++;
				}

				Line.StrokeThickness = 1;
				Line.Stroke = new EColor(255, 0, 0, 0);
				Line.Transform.DoTranslate(new EVector(10 + UnitSpan, 0));
				Line.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);
				Full.Add(Line);
				UnitSpan += 3.3;
				Lines.Add(Line);
			}
		}

		/// <summary>
		/// Creates the ruler in inch unit.
		/// </summary>
		private void CreateRulerinInchUnit()
		{
			// One inch takes 83.82 units (33 × 2.54), split into 16 ticks of 5.23875. (525 - 15) *
			// 16 / 83.82 = 97.35 gives 97 ticks, labelled 0 to 6 every 16th tick.
			int k = System.Convert.ToInt16((BodyRect[1].X - BodyRect[0].X - 15) * 16 / 83.82);
			for (int i = 0; i < k; i++)
			{
				Line = InnerFactory.NewPolygon();
				Line.AddPoint(new EVector(0, 0));
				// The 16th ticks are long; the other even ticks are 10 long and the odd ticks 6.
				// Since i = 96 is a major tick, SegmentLineCount ends at 0.
				if (i % 16 == 0)
				{
					Line.AddPoint(new EVector(0, 14));
					Text = InnerFactory.NewText();
					Text.Text = System.Convert.ToString(Num);
					Text.Stroke = new EColor(255, 0, 0, 0);
					Text.StrokeThickness = 1;
					Text.PointSize = 8;
					Text.Transform.DoTranslate(new EVector(8 + UnitSpan, 18));
					Text.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);
					Full.Add(Text);
					Texts.Add(Text);

					if (TextBuffer.ContainsKey(Line))
					{
						TextBuffer[Line] = Text;
					}
					else
					{
						TextBuffer.Add(Line, Text);
					}
					Num++;
					SegmentLineCount = 0;
				}
				else if (i % 2 == 0)
				{
					Line.AddPoint(new EVector(0, 10));
					SegmentLineCount++;
				}
				else
				{
					Line.AddPoint(new EVector(0, 6));
					SegmentLineCount++;
				}

				Line.StrokeThickness = 1;
				Line.Stroke = new EColor(255, 0, 0, 0);
				Line.Transform.DoTranslate(new EVector(10 + UnitSpan, 0));
				Line.Transform.DoTranslate(BodyRect.Transform.Translation).DoRotate(BodyRect.Transform.Angle).DoScale(BodyRect.Transform.Scale);
				Full.Add(Line);
				Lines.Add(Line);
				UnitSpan += 5.23875;

			}
		}
		/// <summary>
		/// Moves, rotates and transforms ruler to the pointer's x and y direction, and the angle between the two.
		/// </summary>
		/// <param name="id">Is a pointer id.</param>
		/// <param name="p">Is a vector containing the x and y coordinates of the point pressed.</param>
		/// <param name="source">Is an object in the project space.</param>
		public override void PointerDown(int id, EVector p, object source)
		{
			// Order matters: every control ellipse and icon lies inside BodyRect, so the controls
			// are tested before the body. The unit ellipse is not tested here, so a press on it
			// starts a move.
			if (IsEnabled)
			{
				if (RotateEllipse.HitTest(p)) { IsRotating = true; }
				else if (ScaleEllipse.HitTest(p))
				{
					IsScaling = true;
					// Both edge markers start at the current right edge, so the Scale methods
					// measure growth and shrink from the point where this drag began.
					RulerEnd = BodyRect[1].X;
					NegEnd = BodyRect[1].X;
				}
				else if (CloseIcon.HitTest(p)) { CloseIconPressed = true; }
				else if (BodyRect.HitTest(p)) { IsMoving = true; }
				else if (Outer.HitTest(p))
				{
					IsDraw = true;

					// The stroke is added to the project at once, styled from the global settings,
					// so what is drawn along the ruler becomes part of the drawing.
					RulerStroke = InnerFactory.NewStroke();
					InnerProject.Add(RulerStroke);
					RulerStroke.Stroke = Settings.Instance.Stroke;
					RulerStroke.StrokeThickness = Settings.Instance.StrokeThickness;

					// rulerOrg is the first tick and rulerEnd the strip's right end, both on the
					// top edge in outer coordinates. The sign of their x difference tells whether
					// the ruler points right or has been turned to point left.
					EVector rulerOrg = BodyRect.Transform.Transform(new EVector(10, 0));
					EVector rulerEnd = BodyRect.Transform.Transform(new EVector(Outer[1].X, 0));

					if ((rulerEnd - rulerOrg).X > 0)
					{
						if (p.X < rulerOrg.X)
						{
							// Two equal points: the first is the fixed start, and PointerMove
							// overwrites the second. A press before the first tick is clamped to
							// it.
							RulerStroke.Add(GetLineEndPoint(rulerOrg));
							RulerStroke.Add(GetLineEndPoint(rulerOrg));
						}
						else
						{
							RulerStroke.Add(GetLineEndPoint(p));
							RulerStroke.Add(GetLineEndPoint(p));
						}
					}
					else
					{
						if (p.X > rulerOrg.X)
						{
							RulerStroke.Add(GetLineEndPoint(rulerOrg));
							RulerStroke.Add(GetLineEndPoint(rulerOrg));
						}
						else
						{
							RulerStroke.Add(GetLineEndPoint(p));
							RulerStroke.Add(GetLineEndPoint(p));
						}
					}
				}
				else
				{
					// A miss on every ruler part goes to the wrapped layer and returns, so Start
					// and the action update are left alone.
					base.PointerDown(id, p, source);
					return;
				}
				// Also set for a close-icon press, although no mode flag is set for it.
				Start = p;
				OnActionUpdate(ActionType.Ruler, ActionState.Start);
			}
			else
			{
				base.PointerDown(id, p, source);
			}
		}

		/// <summary>
		/// Manages the process of the pointer moving in the ruler.
		/// </summary>
		/// <param name="id">Is a pointer id.</param>
		/// <param name="p">Is a vector containing the x and y coordinates of the pointer.</param>
		/// <param name="source">Is an object in the project space.</param>
		public override void PointerMove(int id, EVector p, object source)
		{
			if (IsEnabled)
			{
				if (IsRotating)
				{
					// Turns about the first tick. The angle is measured between the
					// pivot-to-previous and pivot-to-current pointer vectors, so each call adds
					// only the last step.
					var rotateCenter = new EVector(10, 0);
					var pivot = BodyRect.Transform.Transform(rotateCenter);
					var angle = pivot.Sub(Start).AngleBetween(pivot.Sub(p));
					FullAngle += angle;
					Full.Transform.DoRotate(angle, pivot);
					ManagedDisplayAngle(angle);
				}
				else if (IsScaling)
				{
					// Undoing FullAngle turns the drag into ruler coordinates, and setting Y to 0
					// keeps only the part along the ruler.
					var d = p.Sub(Start);
					d._Rotate(-FullAngle);
					d.Y = 0;
					// Width cannot go below 185. For example, with width 200 and a drag of -30,
					// d.X becomes -15 and the width ends at 185.
					if (BodyRect.Width + d.X < 185)
					{
						d.X = 185 - BodyRect.Width;
					}
					if (d.X != 0)
					{
						// With Y at 0, Length equals |d.X|, so the sign is put back to make length
						// the signed change in width.
						var length = d.Length;
						if (d.X < 0)
						{
							length *= -1;
						}
						// Turned back into screen direction so the controls and angle box slide
						// with the right end, while the body and strip corners grow in local
						// units.
						d._Rotate(FullAngle);
						ScaleEllipse.Transform.DoTranslate(d);
						ScaleIcon.Transform.DoTranslate(d);
						RotateEllipse.Transform.DoTranslate(d);
						RotateIcon.Transform.DoTranslate(d);
						BaseIcon.Transform.DoTranslate(d);
						CloseIcon.Transform.DoTranslate(d);
						AngleBG.Transform.DoTranslate(d);
						TextAngle.Transform.DoTranslate(d);
						UnitSettingsEllipse.Transform.DoTranslate(d);
						UnitSettingsIcon.Transform.DoTranslate(d);
						BodyRect[1].X += length;
						BodyRect[2].X += length;
						Outer[1].X += length;
						Outer[2].X += length;
						// Only the active unit's Scale method runs; each one updates the tick
						// counters that it shares with the matching Create method.
						if (Iscm)
						{
							ScaleRulerinCentimeterUnit(length);
						}
						else if (Ismm)
						{
							ScaleRulerinMilimeterUnit(length);
						}
						else if (Isinch)
						{
							ScaleRulerinInchUnit(length);
						}

						UpdateLabels();
					}
				}
				else if (IsMoving)
				{
					// Moves the whole group by the step since the last event.
					Full.Transform.DoTranslate(p.Sub(Start).X, p.Sub(Start).Y);
				}
				else if (IsDraw)
				{
					// The pointer is projected onto the top edge, then clamped between the first
					// tick and the strip's end. The comparisons flip when the ruler points left.
					EVector rulerOrg = BodyRect.Transform.Transform(new EVector(10, 0));
					EVector rulerEnd = BodyRect.Transform.Transform(new EVector(Outer[1].X, 0));
					EVector np = GetLineEndPoint(p);

					if ((rulerEnd - rulerOrg).X > 0)
					{
						if (np.X <= rulerOrg.X)
						{
							RulerStroke[1] = GetLineEndPoint(rulerOrg);
						}
						else if (np.X >= rulerEnd.X)
						{
							RulerStroke[1] = GetLineEndPoint(rulerEnd);
						}
						else
						{
							RulerStroke[1] = np;
						}
					}
					else
					{
						if (np.X >= rulerOrg.X)
						{
							RulerStroke[1] = GetLineEndPoint(rulerOrg);
						}
						else if (np.X <= rulerEnd.X)
						{
							RulerStroke[1] = GetLineEndPoint(rulerEnd);
						}
						else
						{
							RulerStroke[1] = np;
						}
					}
				}

				// Any active ruler mode takes the move and does not pass it on. Otherwise, and
				// always while disabled, the wrapped layer gets it.
				if ((IsMoving || IsScaling || IsRotating || IsDraw))
				{
					Start = p;
					OnActionUpdate(ActionType.Ruler, ActionState.Start);
					return;
				}
			}
			base.PointerMove(id, p, source);
		}

		/// <summary>
		/// Checks if the icons are being pressed (Unit settings, Close, Rotate, Scale, or BodyRect).
		/// </summary>
		/// <param name="id">Is a pointer id.</param>
		/// <param name="p">Is a vector containing the x and y coordinates of the pointer.</param>
		/// <param name="source">Is an object in the project space.</param>
		public override void PointerUp(int id, EVector p, object source)
		{
			if (IsEnabled)
			{

				bool handled = false;
				// Release over the unit button rebuilds all ticks in the chosen unit across the
				// current body width, so a stretched ruler keeps its length. The default case
				// leaves the ticks as they are.
				if (UnitSettingsEllipse.HitTest(p))
				{
					Dialog.Open();
					handled = true;
					switch (Dialog.Type)
					{
						case UnitType.mm:
							Ismm = true;
							Iscm = false;
							Isinch = false;
							RulerUnitChangedInitializer();
							CreateRulerinMilimeterUnit();
							break;
						case UnitType.cm:
							Iscm = true;
							Ismm = false;
							Isinch = false;
							RulerUnitChangedInitializer();
							CreateRulerinCentimeterUnit();
							break;
						case UnitType.inch:
							Isinch = true;
							Iscm = false;
							Ismm = false;
							RulerUnitChangedInitializer();
							CreateRulerinInchUnit();
							break;
						default:
							break;
					}
					UpdateLabels();
					OnActionUpdate(ActionType.Ruler, ActionState.Change);
				}

				if (IsDraw && RulerStroke != null)
				{
					// The finished ruler stroke is handed to the stroke layer's CorrectStroke.
					ActionLayer.StrokeLayer.CorrectStroke(RulerStroke);
				}

				// Release goes to the wrapped layer only when the ruler did nothing with this
				// gesture.
				if (!(IsMoving || IsScaling || IsRotating || IsDraw || handled))
				{
					base.PointerUp(id, p, source);
				}
				IsMoving = false;
				IsRotating = false;
				IsScaling = false;
				IsDraw = false;
				// Closing needs both the press and the release on the close icon; otherwise the
				// flag is just cleared. Setting IsEnabled to false hides Full.
				if (CloseIconPressed && CloseIcon.HitTest(p))
				{
					CloseIconPressed = false;
					IsEnabled = false;
				}
				else
				{
					CloseIconPressed = false;
				}
			}
			else
			{
				base.PointerUp(id, p, source);
			}
		}

		/// <summary>
		/// Adds or removes lines (and numbers) from the ruler in centimeter unit.
		/// </summary>
		/// <param name="l">Is the length by which the ruler changed.</param>
		public void ScaleRulerinCentimeterUnit(double l)
		{
			// k is the number of 33-unit steps the edge has passed beyond RulerEnd. Starting at
			// UnitSpan 528, an edge at 600 adds ticks at 538 (since 558 < 600) and 571 (since 591
			// < 600), then stops.
			int k = Convert.ToInt16((BodyRect[1].X - RulerEnd) / 33);
			for (int i = 0; i < k; i++)
			{
				Line = InnerFactory.NewPolygon();
				Line.AddPoint(new EVector(0, 0));
				Line.AddPoint(new EVector(0, 14));
				Line.StrokeThickness = 1;
				Line.Stroke = new EColor(255, 0, 0, 0);
				Line.Transform = BodyRect.Transform.Clone();
				Line.Transform.DoTranslateInTrans(10 + UnitSpan, 0);

				Text = InnerFactory.NewText();
				Text.Text = System.Convert.ToString(Num);
				Text.Stroke = new EColor(255, 0, 0, 0);
				Text.StrokeThickness = 1;
				Text.PointSize = 8;
				Text.Transform = BodyRect.Transform.Clone();
				Text.Transform.DoTranslateInTrans(8 + UnitSpan, 18);

				// Set on every pass, so NegEnd follows the edge whenever this call grows the
				// ruler.
				NegEnd = BodyRect[1].X;
				if ((30 + UnitSpan) < BodyRect[1].X)
				{
					Full.Add(Line);
					Full.Add(Text);
					Lines.Add(Line);
					Texts.Add(Text);

					UnitSpan += 33.0;
					Num++;
				}
			}
			// Shrinking removes up to (NegEnd - edge) / 43 ticks from the end. It stops once Num
			// reaches 6, keeping labels 0 to 5, or once UnitSpan no longer passes the edge by more
			// than 10.
			if (l < 0)
			{
				k = Convert.ToInt16(NegEnd - BodyRect[1].X) / 43;
				RulerEnd = BodyRect[1].X;
				for (int i = 1; i < k + 1; i++)
				{
					if (Num > 6 && UnitSpan > BodyRect[1].X + 10)
					{
						Num--;
						Full.Remove(Lines.Last());
						Full.Remove(Texts.Last());
						Lines.Remove(Lines.Last());
						Texts.Remove(Texts.Last());
						UnitSpan -= 33.0;
					}
				}
			}

		}
		/// <summary>
		/// Adds or removes lines (and numbers) from the ruler in milimeter unit.
		/// </summary>
		/// <param name="l">Is the length by which the ruler changed.</param>
		public void ScaleRulerinMilimeterUnit(double l)
		{
			// Continues the ten-tick pattern through SegmentLineCount. A count of 9 gives a long
			// labelled tick and resets to 0, a count of 4 gives the 10-long middle tick, and any
			// other count gives a 6-long tick.
			int k = Convert.ToInt16((BodyRect[1].X - RulerEnd) / 3.3);
			for (int i = 0; i < k; i++)
			{
				if ((30 + UnitSpan) < BodyRect[1].X)
				{
					Line = InnerFactory.NewPolygon();
					Line.AddPoint(new EVector(0, 0));

					if (SegmentLineCount == 9)
					{
						Line.AddPoint(new EVector(0, 14));
						Text = InnerFactory.NewText();
						Text.Text = System.Convert.ToString(Num * 10);
						Text.Stroke = new EColor(255, 0, 0, 0);
						Text.StrokeThickness = 1;
						Text.PointSize = 8;
						Text.Transform = BodyRect.Transform.Clone();
						Text.Transform.DoTranslateInTrans(7 + UnitSpan, 18);
						Num++;
						Full.Add(Text);
						Texts.Add(Text);
						SegmentLineCount = 0;
						if (TextBuffer.ContainsKey(Line))
						{
							TextBuffer[Line] = Text;
						}
						else
						{
							TextBuffer.Add(Line, Text);
						}
					}
					else if (SegmentLineCount == 4)
					{
						Line.AddPoint(new EVector(0, 10));
						SegmentLineCount++;
					}
					else
					{
						Line.AddPoint(new EVector(0, 6));
						SegmentLineCount++;
					}

					Line.StrokeThickness = 1;
					Line.Stroke = new EColor(255, 0, 0, 0);
					Line.Transform = BodyRect.Transform.Clone();
					Line.Transform.DoTranslateInTrans(10 + UnitSpan, 0);
					Full.Add(Line);
					Lines.Add(Line);
					UnitSpan += 3.3;
					NegEnd = BodyRect[1].X;
				}

			}
			// Each removal steps SegmentLineCount back, wrapping 0 to 9, so later growth resumes
			// the pattern. Removal continues while UnitSpan passes the edge minus 16.5 (five
			// ticks). A label goes with its line only while Num is above 6.
			if (l < 0)
			{

				k = Convert.ToInt16((NegEnd - BodyRect[1].X) / 3.3);
				RulerEnd = BodyRect[1].X;
				for (int i = 1; i < k + 1; i++)
				{
					if (UnitSpan > (BodyRect[1].X - 16.5))
					{
						if (Num > 6 && TextBuffer.ContainsKey(Lines.Last()))
						{
							Num--;
							Full.Remove(Texts.Last());
							Texts.Remove(Texts.Last());
							TextBuffer.Remove(Lines.Last());
						}
						Full.Remove(Lines.Last());
						Lines.Remove(Lines.Last());
						if (SegmentLineCount == 0)
						{
							SegmentLineCount = 9;
						}
						else
						{
							SegmentLineCount--;
						}
						UnitSpan -= 3.3;
					}
				}
			}

		}

		/// <summary>
		/// Adds or removes lines (and numbers) from the ruler in inch unit.
		/// </summary>
		/// <param name="l">Is the length by which the ruler changed.</param>
		public void ScaleRulerinInchUnit(double l)
		{
			// Same scheme with a sixteen-tick cycle. A count of 15 gives a long labelled tick,
			// even counts give 6-long ticks and odd counts give 10-long ticks, matching the
			// pattern from CreateRulerinInchUnit.
			int k = Convert.ToInt16((BodyRect[1].X - RulerEnd) * 16 / 83.82);
			for (int i = 0; i < k; i++)
			{
				if ((30 + UnitSpan) < BodyRect[1].X)
				{
					Line = InnerFactory.NewPolygon();
					Line.AddPoint(new EVector(0, 0));


					if (SegmentLineCount == 15)
					{
						Line.AddPoint(new EVector(0, 14));
						Text = InnerFactory.NewText();
						Text.Text = System.Convert.ToString(Num);
						Text.Stroke = new EColor(255, 0, 0, 0);
						Text.StrokeThickness = 1;
						Text.PointSize = 8;
						Text.Transform = BodyRect.Transform.Clone();
						Text.Transform.DoTranslateInTrans(8 + UnitSpan, 18);
						Num++;
						Full.Add(Text);
						Texts.Add(Text);
						SegmentLineCount = 0;
						if (TextBuffer.ContainsKey(Line))
						{
							TextBuffer[Line] = Text;
						}
						else
						{
							TextBuffer.Add(Line, Text);
						}
					}
					else if (SegmentLineCount % 2 == 0)
					{
						Line.AddPoint(new EVector(0, 6));
						SegmentLineCount++;
					}
					else
					{
						Line.AddPoint(new EVector(0, 10));
						SegmentLineCount++;
					}

					Line.StrokeThickness = 1;
					Line.Stroke = new EColor(255, 0, 0, 0);
					Line.Transform = BodyRect.Transform.Clone();
					Line.Transform.DoTranslateInTrans(10 + UnitSpan, 0);
					Full.Add(Line);
					Lines.Add(Line);
					UnitSpan += 5.23875;
					NegEnd = BodyRect[1].X;
				}
			}
			// Shrinking allows (NegEnd - edge) * 16 / 66 removals, and continues while UnitSpan
			// passes the edge minus 10.4775 (two ticks). Labels are removed only while Num is
			// above 3, and the count wraps 0 to 15.
			if (l < 0)
			{
				k = Convert.ToInt16((NegEnd - BodyRect[1].X) * 16 / 66);
				RulerEnd = BodyRect[1].X;
				for (int i = 1; i < k + 1; i++)
				{
					if (UnitSpan > (BodyRect[1].X - 10.4775))
					{
						if (Num > 3 && TextBuffer.ContainsKey(Lines.Last()))
						{
							Num--;
							Full.Remove(Texts.Last());
							Texts.Remove(Texts.Last());
							TextBuffer.Remove(Lines.Last());
						}
						Full.Remove(Lines.Last());
						Lines.Remove(Lines.Last());
						if (SegmentLineCount == 0)
						{
							SegmentLineCount = 15;
						}
						else
						{
							SegmentLineCount--;
						}
						UnitSpan -= 5.23875;
					}
				}
			}
		}

		/// <summary>
		/// Manages the display of the ruler's body angle with respect to the x-axis.
		/// </summary>
		/// <param name="angle">Is the angle of the body.</param>
		private void ManagedDisplayAngle(double angle)
		{
			// Wraps into -180 to 180: 170 plus 20 gives 190, which becomes -170 and is shown as
			// "170". Only the magnitude is shown, rounded by Convert.ToInt32.
			DisplayAngle += angle;
			if (DisplayAngle >= 180) { DisplayAngle -= 360; }
			if (DisplayAngle <= -180) { DisplayAngle += 360; }

			if (DisplayAngle < 0)
			{
				TextAngle.Text = System.Convert.ToString(-1 * Convert.ToInt32(DisplayAngle));
			}
			else
			{
				TextAngle.Text = System.Convert.ToString(Convert.ToInt32(DisplayAngle));
			}
			if (TextAngle != null) { TextAngle.Invalidate(); }
		}

		/// <summary>
		/// Return the x and y coordinates of the a point in the BodyRect.
		/// </summary>
		/// <param name="p">Is the Vector of a point outside de BodyRect.</param>
		/// <returns>Vector containing the coordinates of a point inside the BodyRect.</returns>
		private EVector GetLineEndPoint(EVector p)
		{
			// Maps p into the body's local space, moves it onto the top edge (y = 0) and maps it
			// back: the foot of the perpendicular from p to the edge line. With an identity
			// transform, (120, -7) becomes (120, 0).
			EVector local = BodyRect.Transform.Inverse.Transform(p);
			return BodyRect.Transform.Transform(new EVector(local.X, 0));
		}

		/// <summary>
		/// Updates the elements in the ruler.
		/// </summary>
		private void UpdateLabels()
		{
			// Redraws the ticks, labels, body and strip after a stretch or a unit change.
			foreach (ICanvasElement e in Lines)
			{
				if (e != null) { e.Invalidate(); }
			}
			foreach (ICanvasElement e in Texts)
			{
				if (e != null) { e.Invalidate(); }
			}
			if (BodyRect != null) { BodyRect.Invalidate(); }
			if (Outer != null) { Outer.Invalidate(); }
		}
	}
}
