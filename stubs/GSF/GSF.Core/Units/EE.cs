// Stand-in for GSF.Core (Grid Solutions Framework; no registry serves it): the electrical units the PDC parts use.
namespace GSF.Units.EE
{
    public enum LineFrequency
    {
        Hz50 = 50,
        Hz60 = 60,
    }

    public enum PhasorType
    {
        Voltage,
        Current,
    }
}
