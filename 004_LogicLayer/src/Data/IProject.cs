/*
 * Brings factory, container and hit testing together as one project, and adds loading and saving
 * by path, loading a backup, and copy, cut, copy-here and copy-to-new-page operations on a single
 * element.
 */
using ComponentLayer.Elements.Interface;

namespace LogicLayer.Data
{
    public interface IProject : IFactory, IContainer, IHitTest
    {
        void Load(string path);
        void LoadBackup();
        void Save(string path);
        void Copy(ICanvasElement element);
        void Cut(ICanvasElement element);
        void CopyHere(ICanvasElement element);
        void CopyToNewPage(ICanvasElement element);
    }
}
