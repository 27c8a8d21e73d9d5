/*
 * Internal enum of eight channel parameters: V1 to VN, I1 to I3, and Freq.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    enum ChannelParameter{V1,V2,V3,VN,I1,I2,I3,Freq};
}
