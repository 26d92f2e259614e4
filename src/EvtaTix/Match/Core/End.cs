/*
 * Board state that overrides only Update, with an empty body.
 */
namespace EvtaTix.Match.Core
{
    public class End : RGState<BoardManager>
    {
        public override void Update(float deltaTime)
        {
        }
    }
}
