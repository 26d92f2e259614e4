/*
 * Board layout kinds; SingleBoard, value 0, is the only one.
 */
namespace EvtaTix.Match.Core
{
    public enum GameBoardType
    {
        SingleBoard
    }
}
