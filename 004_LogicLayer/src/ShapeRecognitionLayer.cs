/*
 * Replaces a finished pen stroke with a clean shape when the stroke is recognized. On pointer up,
 * the pointer's stroke goes into a buffer flagged for deletion and RecognizeShape runs over it.
 * The result picks a Draw method. Each Draw method builds a new element in local coordinates from
 * (0,0) to the recognized Size and applies the current stroke settings. It then moves the element
 * by Position and reports it as a finished shape-recognition action. The buffer is emptied before
 * the base handler runs, so each recognition sees exactly one stroke.
 */
using System;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using ComponentLayer;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace LogicLayer {
    public class ShapeRecognitionLayer : StrokeLayer {

        /// <summary>
        /// Holds the stroke under recognition; it is filled and emptied within a single PointerUp.
        /// </summary>
        ElementGroup StrokeBuffer;

        public ShapeRecognitionLayer(ISelectionLayer selection, IFactory factory, Data.IProject project)
            : base(selection, factory, project) {
            StrokeBuffer = new ElementGroup();
            TrackChildren = false;
        }

        public override void PointerUp(int id, EVector p, object source) {
            if (IsEnabled) {
                // The stroke is looked up by the pointer id being released, so strokes of other
                // active pointers are left alone.
                StrokeBuffer.Add(CurrentStrokes[id]);
                // The flag is set before recognition, so every recognized case leaves it set; only
                // the default branch clears it.
                StrokeBuffer.MarkedDeleted = true;
                UpdateShape();
                StrokeBuffer.Clear();
            }
            base.PointerUp(id, p, source);
        }
        private void UpdateShape() {
            // Exceptions from recognition or drawing are printed and swallowed, so PointerUp still
            // reaches the base handler.
            try {
                if (StrokeBuffer.Count > 0) {
                    RecognizeShape shape = new RecognizeShape(StrokeBuffer);
                    switch (shape.RecognizedAs) {
                        case Shape.Line:
                            DrawLine(shape);
                            break;
                        case Shape.Triangle:
                            DrawTriangle(shape);
                            break;
                        case Shape.Rectangle:
                            DrawRectangle(shape);
                            break;
                        case Shape.Ellipse:
                            DrawEllipse(shape);
                            break;
                        case Shape.Pentagon:
                            DrawPentagon(shape);
                            break;
                        case Shape.Hexagon:
                            DrawHexagon(shape);
                            break;
                        default:
                            // Nothing takes the stroke's place, so it stays.
                            StrokeBuffer.MarkedDeleted = false;
                            Console.WriteLine("No Shape Found");
                            break;
                    }
                }
            }
            catch(Exception ex) {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void DrawLine(RecognizeShape sreco) {
            // A line needs only its two end points; CorrectStroke runs before the move to
            // Position.
            IStrokeElement line = Factory.NewStroke();
            line.Add(sreco.StartPoint);
            line.Add(sreco.EndPoint);
            line.Stroke = Data.Settings.Instance.Stroke;
            line.StrokeThickness = Data.Settings.Instance.StrokeThickness;
            StrokeLayer.CorrectStroke(line);

            line.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, line);
        }

        private void DrawTriangle(RecognizeShape sreco) {
            IPolygonElement triangle = Factory.NewPolygon();
            // When flipped, the base is on top and the apex at the bottom middle; otherwise the
            // apex is on top. For example, Size (40,30) unflipped gives (20,0), (0,30), (40,30).
            if(sreco.IsFlipped) {
                triangle.AddPoint(new EVector(0, 0));
                triangle.AddPoint(new EVector(sreco.Size.X, 0));
                triangle.AddPoint(new EVector(sreco.Size.X/2, sreco.Size.Y));
            }
            else {
                triangle.AddPoint(new EVector(sreco.Size.X/2, 0));
                triangle.AddPoint(new EVector(0, sreco.Size.Y));
                triangle.AddPoint(new EVector(sreco.Size.X, sreco.Size.Y));
            }
            triangle.Stroke = Data.Settings.Instance.Stroke;
            triangle.StrokeThickness = Data.Settings.Instance.StrokeThickness;

            triangle.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, triangle);
        }

        private void DrawRectangle(RecognizeShape sreco) {
            IPolygonElement rectangle = Factory.NewPolygon();
            // Corners go top-left, bottom-left, bottom-right, top-right.
            rectangle.AddPoint(new EVector(0, 0));
            rectangle.AddPoint(new EVector(0, sreco.Size.Y));
            rectangle.AddPoint(new EVector(sreco.Size.X, sreco.Size.Y));
            rectangle.AddPoint(new EVector(sreco.Size.X, 0));
            rectangle.Stroke = Data.Settings.Instance.Stroke;
            rectangle.StrokeThickness = Data.Settings.Instance.StrokeThickness;

            rectangle.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, rectangle);
        }

        private void DrawEllipse(RecognizeShape sreco) {
            IEllipseElement ellipse = Factory.NewEllipse();
            // Half the size is used, so the ellipse spans the same box as the stroke.
            ellipse.RadiusX = sreco.Size.X / 2;
            ellipse.RadiusY = sreco.Size.Y / 2;
            ellipse.Stroke = Data.Settings.Instance.Stroke;
            ellipse.StrokeThickness = Data.Settings.Instance.StrokeThickness;

            ellipse.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, ellipse);
        }

        private void DrawPentagon(RecognizeShape sreco) {
            IStrokeElement pentagon = Factory.NewStroke();

            // The outline is a point list: apex, left shoulder at a third of the height,
            // bottom-left, bottom-right, right shoulder, then back to the apex. The slanted edges
            // get only their two ends, while FillLine fills the vertical edges and the base
            // densely.
            pentagon.Points.Add(new EVector(sreco.Size.X / 2, 0));
            pentagon.Points.Add(new EVector(0, sreco.Size.Y / 3));

            FillLine(pentagon, new EVector(0, sreco.Size.Y / 3), new EVector(0, sreco.Size.Y));

            // This point is added because FillLine stops short on fractional spans: Size.Y 100
            // walks j from 33.33 to 99.33 and never reaches 100. On whole spans the point ends up
            // twice.
            pentagon.Points.Add(new EVector(0, sreco.Size.Y));

            FillLine(pentagon, new EVector(0, sreco.Size.Y), new EVector(sreco.Size.X, sreco.Size.Y));

            pentagon.Points.Add(new EVector(sreco.Size.X, sreco.Size.Y));

            FillLine(pentagon, new EVector(sreco.Size.X, sreco.Size.Y), new EVector(sreco.Size.X, sreco.Size.Y / 3));

            pentagon.Points.Add(new EVector(sreco.Size.X, sreco.Size.Y / 3));
            // These are unit steps left from the right shoulder before the slanted edge back to
            // the apex.
            pentagon.Points.Add(new EVector(sreco.Size.X - 1, sreco.Size.Y / 3));
            pentagon.Points.Add(new EVector(sreco.Size.X - 2, sreco.Size.Y / 3));
            pentagon.Points.Add(new EVector(sreco.Size.X - 3, sreco.Size.Y / 3));

            pentagon.Points.Add(new EVector(sreco.Size.X / 2, 0));

            // Styling goes to each element the stroke holds except groups; a null Fill leaves only
            // the outline.
            pentagon.Execute(delegate(ICanvasElement e) {
                if(!(e is IElementGroup)) {           
                    e.Fill = null;
                    e.Stroke = Data.Settings.Instance.Stroke;
                    e.StrokeThickness = Data.Settings.Instance.StrokeThickness;
                }
            }, false, false);
            pentagon.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, pentagon);
        }

        private void DrawHexagon(RecognizeShape sreco) {
            IStrokeElement hexagon = Factory.NewStroke();

            // The vertex path runs: apex, left side from one third to two thirds of the height,
            // unit steps near the bottom middle, right side from two thirds up to one third, then
            // back to the apex.
            hexagon.Points.Add(new EVector(sreco.Size.X / 2, 0));
            hexagon.Points.Add(new EVector(0, sreco.Size.Y / 3));

            FillLine(hexagon, new EVector(0, sreco.Size.Y / 3), new EVector(0, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(0, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X / 2 + 1, sreco.Size.Y - 1));

            hexagon.Points.Add(new EVector(sreco.Size.X / 2 + 2, sreco.Size.Y - 2));

            hexagon.Points.Add(new EVector(sreco.Size.X / 2 + 3, sreco.Size.Y - 3));

            hexagon.Points.Add(new EVector(sreco.Size.X / 2 + 4, sreco.Size.Y - 4));

            FillLine(hexagon, new EVector(sreco.Size.X / 2 + 4, sreco.Size.Y - 4), new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3));

            FillLine(hexagon, new EVector(sreco.Size.X, 2 * sreco.Size.Y / 3), new EVector(sreco.Size.X, sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X, sreco.Size.Y / 3));
            hexagon.Points.Add(new EVector(sreco.Size.X - 1, sreco.Size.Y / 3));
            hexagon.Points.Add(new EVector(sreco.Size.X - 2, sreco.Size.Y / 3));
            hexagon.Points.Add(new EVector(sreco.Size.X - 3, sreco.Size.Y / 3));

            hexagon.Points.Add(new EVector(sreco.Size.X / 2, 0));

            hexagon.Execute(delegate(ICanvasElement e) {
                if (!(e is IElementGroup)) {
                    e.Fill = null;
                    e.Stroke = Data.Settings.Instance.Stroke;
                    e.StrokeThickness = Data.Settings.Instance.StrokeThickness;
                }
            }, false, false);
            hexagon.Transform.DoTranslate(sreco.Position);
            OnActionUpdate(ActionType.ShapeRecognition, ActionState.Finish, hexagon);
        }

        /// <summary>
        /// Adds points one unit apart between start and end, inclusive. It counts down when
        /// neither coordinate rises, and otherwise counts up.
        /// </summary>
        private void FillLine(IStrokeElement stroke, EVector start, EVector end) {

            // This branch is taken when neither coordinate rises, as on the right edge from (w,90)
            // to (w,30), which walks Y down through 61 points. Both loops step by whole units from
            // the start, so an end at a fractional distance is never added. When both coordinates
            // differ, the nested loops add a full grid over the box between the ends.
            if (start.X >= end.X && start.Y >= end.Y) {
                for (double i = start.X; i >= end.X; i--) {
                    for (double j = start.Y; j >= end.Y; j--) {
                        stroke.Points.Add(new EVector(i, j));
                    }
                }
            } else {
                for (double i = start.X; i <= end.X; ++i) {
                    for (double j = start.Y; j <= end.Y; ++j) {
                        stroke.Points.Add(new EVector(i, j));
                    }
                }
            }
            return;
        }
    }
}
