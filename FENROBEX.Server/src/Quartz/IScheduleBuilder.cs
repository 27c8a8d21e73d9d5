/*
 * Turns a schedule definition into a mutable trigger.
 */
namespace Quartz
{
    public interface IScheduleBuilder
    {
        Quartz.Spi.IMutableTrigger Build();
    }
}
