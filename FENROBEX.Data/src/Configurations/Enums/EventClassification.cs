/*
 * Six event kinds, numbered 0 (DIP) to 5 (CUSTOM) in declaration order.
 */
namespace FENROBEX.Data.Configurations.Enums
{
   public enum EventClassification
    {
       DIP,
       SWELL,
       INTERRUPTION,
       WAVEFORM_TRANSIENT,
       DIGITALINPUT,
       CUSTOM
    }
    
}
