/*
 * Drives the program's own singletons, LayerFacade, ProjectAdapter, QtInterface and Settings,
 * through the helper class Program. Join wires them together once per process, then opens a fresh
 * page with the pointer tool. Drag and Tap feed pointer events to the selection chain, and Raise
 * calls QtInterface callbacks by reflection. The tests check a pen stroke's points and settings,
 * that a message dialog returns once its close callback is raised, and colour conversion between
 * Cairo values and the engine's colours.
 */
using System;
using System.Linq;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using LogicLayer.Data;
using TELVAREN.IntelliSpace.Qt;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    /// <summary>
    /// The program's singletons joined as MainClass joins them, on a fresh page for each test.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Static, so the one-time wiring runs only on the first Join of the process, while the
        /// settings and the new page are redone on every call.
        /// </summary>
        static bool Joined;

        public static void Join()
        {
            // Reset on every call so each test starts with the same pen, whatever an earlier test
            // changed.
            Settings.Instance.StrokeThickness = 4.0;
            Settings.Instance.Stroke = new EColor(255, 10, 10, 10);
            Settings.Instance.Fill = new EColor(255, 10, 10, 10);
            if (!Joined)
            {
                TestProject.UseTestFolder();
                // The window has started: drawing goes to the QtUI stand-in.
                typeof(QtInterface).GetProperty("HasStarted").SetValue(QtInterface.Instance, true);
                // Pan is enabled only during the one-time wiring; every call ends by enabling
                // Pointer.
                LayerFacade.Instance.Enable(ActionType.Pan);
                // The folder takes its undo updates from the facade, as the test chain does
                // through UpdateSource.
                ProjectAdapter.Instance.Folder.UpdateSource = LayerFacade.Instance;
                var updateDraw = new UpdateDrawConnector();
                updateDraw.Start();
                new ButtonClickedManager(updateDraw).Start();
                Joined = true;
            }
            // A new page on every call keeps each test's checks clear of elements left by earlier
            // tests.
            ProjectAdapter.Instance.NewPage();
            LayerFacade.Instance.Enable(ActionType.Pointer);
        }

        public static IElementPage Page { get { return ProjectAdapter.Instance.CurrentPage; } }

        /// <summary>
        /// A pointer drag through the selection chain, as QtInterface hands pointer input on: a
        /// move every 5 units along the lines between the points given.
        /// </summary>
        public static void Drag(params double[] xy)
        {
            var chain = LayerFacade.Instance.Selection;
            chain.PointerDown(0, new EVector(xy[0], xy[1]), null);
            for (int i = 2; i < xy.Length; i += 2)
            {
                var from = new EVector(xy[i - 2], xy[i - 1]);
                var step = new EVector(xy[i], xy[i + 1]).Sub(from);
                // One move per 5 units, and at least one: from (100,100) to (150,120) the length
                // is about 53.9, giving 10 moves at tenths of the step.
                int n = System.Math.Max(1, (int)(step.Length / 5));
                for (int k = 1; k <= n; k++) chain.PointerMove(0, from.Add(step * ((double)k / n)), null);
            }
            // The release is at the last point given, which the final move has already reached.
            chain.PointerUp(0, new EVector(xy[xy.Length - 2], xy[xy.Length - 1]), null);
        }

        public static void Tap(double x, double y)
        {
            // A press and release at the same point with no move between them.
            LayerFacade.Instance.Selection.PointerDown(0, new EVector(x, y), null);
            LayerFacade.Instance.Selection.PointerUp(0, new EVector(x, y), null);
        }

        /// <summary>
        /// Raises a QtInterface callback as the window does.
        /// </summary>
        public static void Raise(string callback, params object[] args)
        {
            // The lookup includes non-public instance methods; args are passed in order and must
            // match the callback's parameters.
            typeof(QtInterface).GetMethod(callback, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.Instance).Invoke(QtInterface.Instance, args);
        }

        /// <summary>
        /// The button is passed as its int value, the form the callback takes.
        /// </summary>
        public static void Button(ButtonType b) { Raise("ButtonClickedCB", (int)b); }
    }

    public class ProgramTests
    {
        [Fact]
        public void ThePenDrawsOneStrokeThroughTheJoinedLayers()
        {
            Program.Join();
            LayerFacade.Instance.Enable(ActionType.Pen);
            // Three segments from (100,100) to (260,180); the recorded stroke must start and end
            // at these points.
            Program.Drag(100, 100, 150, 120, 200, 160, 260, 180);
            var strokes = Program.Page.Children.OfType<IStrokeElement>().ToList();
            Assert.Single(strokes);
            var s = strokes[0];
            // Points are stored relative to the stroke's transform, so they are mapped to page
            // coordinates before the comparison.
            var points = s.Transform.Transform(s.Points);
            Assert.Equal("100/100", points.First().ToString());
            Assert.Equal("260/180", points.Last().ToString());
            // The thickness and colour are the ones Join set.
            Assert.Equal(4.0, s.StrokeThickness);
            Assert.Equal("255,10,10,10", s.Stroke.ToString());
        }

        [Fact]
        public void AMessageDialogWaitsUntilItIsClosed()
        {
            Program.Join();
            // Open blocks until the dialog is closed, so it runs on another task while this thread
            // raises the close.
            var open = System.Threading.Tasks.Task.Run(() => new MessageDialogHelper().Open("Saved"));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Raises the close callback every 100 ms until Open returns, giving up after 3
            // seconds.
            while (!open.Wait(100) && watch.ElapsedMilliseconds < 3000)
            {
                Program.Raise("DialogClosedCB", (int)DialogType.MessageDialog, (int)AcceptedType.Cancelled, 0, 0);
            }
            Assert.True(open.IsCompleted);
        }

        [Fact]
        public void ColoursConvertBetweenGdkCairoAndEngineRanges()
        {
            // The channels come in the order alpha, red, green, blue on a 0..65535 scale, so
            // 32896/65535 gives about 0.502.
            var cairo = TELVAREN.Converter.ConverttoCairo(65535, 65535, 32896, 0);
            Assert.Equal(new[] { 1.0, 1.0, 0.502, 0.0 }, new[] { cairo.A, cairo.R, Math.Round(cairo.G, 3), cairo.B });
            // Cairo.Color takes red, green, blue, alpha; 0.502 times 255 gives 128, and the engine
            // colour prints alpha first.
            Assert.Equal("255,255,128,0", TELVAREN.Converter.ConverttoEcolor(new Cairo.Color(1.0, 0.502, 0, 1.0)).ToString());
        }
    }
}
