/// <summary>
/// A board cell given by row and column.
/// </summary>
public class BoardCoordinates
{
    public int row;
    public int column;

    public BoardCoordinates(int row, int col)
    {
        this.row = row;
        this.column = col;
    }
}
