/*
 * Invalidation contract with an Invalidate call and two settable flags.
 */
namespace ComponentLayer
{
    public interface IInvalidateable
    {
        void Invalidate();
        bool NeedsInvalidate { get; set; }
        bool MarkedDeleted { get; set; }
    }
}
