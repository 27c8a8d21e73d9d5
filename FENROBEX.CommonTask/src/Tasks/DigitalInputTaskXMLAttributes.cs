/*
 * Names the entries of a digital input task, numbered from Items at 0.
 */
namespace FENROBEX.Data.Tasks
{
    public enum DigitalInputTaskXMLAttributes
    {
        Items = 0,
        Item,
        Channel,
        MessageON,
        MessageOFF,
        Name
    }
}
