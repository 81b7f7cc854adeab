/*
 * Empty type with only a default constructor; it holds no state.
 */
namespace OccUtil
{
    public class OccAstObsSolveFlags
    {
        public OccAstObsSolveFlags()
        {
        }
    }
}
