/*
 * Empty type with only a default constructor; it holds no data.
 */
namespace OccUtil
{
    public class OccAstObsShapeModelFit
    {
        public OccAstObsShapeModelFit()
        {
        }
    }
}
