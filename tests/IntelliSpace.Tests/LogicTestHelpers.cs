using System.IO;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntelliSpace.Tests
{
    /// <summary>
    /// The smallest concrete project: projects and backups go to a folder of the test run.
    /// </summary>
    class TestProject : Project
    {
        public static readonly string Folder0 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "intellispace-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        public readonly ElementGroup Top = new ElementGroup();

        /// <summary>
        /// Call before the first project is made: projects and backups go to this run's folder.
        /// </summary>
        public static void UseTestFolder()
        {
            DefaultFolderPath = Folder0;
        }

        static TestProject()
        {
            UseTestFolder();
        }

        public TestProject() : base(new Factory()) { }
        protected override void OnBackupFound() { }
        public override void Save() { }
        public override void AddToTopPanel(ICanvasElement element) { Top.Add(element); }

        public IPolygonElement Square(double x, double y, double size)
        {
            IPolygonElement s = NewPolygon();
            foreach (EVector p in new ERectangle(0, 0, size, size).ToPolygon()) s.AddPoint(p);
            s.Transform.DoTranslate(x, y);
            return s;
        }
    }

    /// <summary>
    /// Hands the updates of a layer chain on as an IActionLayer, as the program's LayerFacade does.
    /// </summary>
    class UpdateSource : IActionLayer
    {
        public event ActionUpdateEventHandler Update;
        public UpdateSource(ISelectionLayer layer)
        {
            layer.ActionUpdate += (s, a) => { if (Update != null) Update(s, a); };
        }
    }
}
