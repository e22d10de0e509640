/*
 * Lets a component be switched on or off through IsEnabled.
 */
namespace LogicLayer
{
    public interface IEnable
    {
        bool IsEnabled { get; set; }
    }
}
