/*
 * Contract for any object that accepts progress text to display.
 */
namespace FENROBEX.Client.Splash.Communication
{
    public interface IMessageReciever
    {
        void WriteMessage(string message);
    }
}
