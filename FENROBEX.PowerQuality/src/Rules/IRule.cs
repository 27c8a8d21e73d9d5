namespace FENROBEX.PowerQuality.Rules
{
    /// <summary>
    /// Written for the build: the common interface of the compliance rules (RuleStatistic,
    /// RuleEventBase). No caller reads a rule through it, so it holds no members.
    /// </summary>
    public interface IRule
    {
    }
}
