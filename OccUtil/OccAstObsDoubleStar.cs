/*
 * Empty type with only a default constructor; creating it only marks that a <DoubleStar> fit was
 * present.
 */
namespace OccUtil
{
    public class OccAstObsDoubleStar
    {
        public OccAstObsDoubleStar()
        {
        }
    }
}
