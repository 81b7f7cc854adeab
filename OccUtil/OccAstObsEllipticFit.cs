/*
 * Keeps only the fit-quality text from <EllipticFit>; ToPosition blanks the astrometry columns
 * when it equals "0".
 */
namespace OccUtil
{
    /// <summary>
    /// Container for <EllipticFit> object.
    /// XML contains:
    ///   <EllipticFit>1|0.1439775|0.1439915|-0.2732387|0.085812466678946711|1.2729364236058051|0 1 272 2 2</EllipticFit>
    /// </summary>
    public class OccAstObsEllipticFit
    {
        public string FitQuality;

        public void Init()
        {
            FitQuality = string.Empty;
        }
    }
}
