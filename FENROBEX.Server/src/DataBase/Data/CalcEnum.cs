namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// There is no zero member, so default(CalcEnum) is neither NeedToCalc nor InCalc.
    /// </summary>
    public enum CalcEnum
    {
        // [#1] NeedToCalc is set when: 1) regular fetch has finished (in normal and in FR-recalc mode) : finished in-calc || creating in-calc of full sync interval
        NeedToCalc = 1,

        // [#2] InCalc is set when: calculating through HistoryCalc with calculation mode OnData
        InCalc = 2,
        // Names the server and other parts use.
        InProcess = 3,
        Calc = 4,
        Recalc = 5,
        NoCalcContinue = 6
    }
}
