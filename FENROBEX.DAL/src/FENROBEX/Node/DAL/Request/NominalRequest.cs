/*
 * Carries a nominal-values request as a long Time and boolean selection flags, with no behavior of
 * its own.
 */
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
  public class NominalRequest : DALRequest
  {
    public long Time;
    public bool AllNominals;
    public bool V1;
    public bool V2;
    public bool V3;
    public bool VN;
    public bool I1;
    public bool I2;
    public bool I3;
    public bool I5;
    public bool IN;
  }
}
