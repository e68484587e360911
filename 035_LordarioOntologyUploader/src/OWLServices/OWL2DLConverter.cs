namespace OWLServices
{
    /// <summary>Turns OWL axioms into DL statements; OWL is read through the OWL API, which can't be had here.</summary>
    public class OWL2DLConverter
    {
    }
}
