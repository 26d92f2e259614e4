/*
 * Serializable layout data for a behind-board piece: cell, layer, type and color, with Name
 * derived from the type. Json.NET's ShouldSerialize convention omits a layer of 0, the Gem type
 * and the RandomColor color, so only values that differ from these are written.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;

namespace EvtaTix.Match.Core
{
    public class BehindBoardPieceInfo : ObjectInfo
    {
        private int _layer;
        private BoardPieceType _type;
        private BoardPieceColor _color;
        
        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }
        
        public BoardPieceType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        
        public BoardPieceColor Color
        {
            get { return _color; }
            set { _color = value; }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        public override string Name
        {
            get { return Type.ToString(); }
        }

        public BehindBoardPieceInfo(int row, int col, int layer, BoardPieceType newType, BoardPieceColor newColor)
        {
            Row = row;
            Column = col;
            Layer = layer;
            Type = newType;
            Color = newColor;
        }

        /// <summary>
        /// Copy constructor; every copied field is an int or an enum, so the copy shares no object
        /// with the source.
        /// </summary>
        public BehindBoardPieceInfo(BehindBoardPieceInfo info):
            this(info.Row, info.Column, info.Layer, info.Type, info.Color)
        {

        }

        public BehindBoardPieceInfo()
        {
        }
        
        public bool ShouldSerializeLayer() { return !_layer.Equals(0); }		
        public bool ShouldSerializeType() { return !_type.Equals(BoardPieceType.Gem); }
        public bool ShouldSerializeColor() { return !_color.Equals(BoardPieceColor.RandomColor); }
    }
}
