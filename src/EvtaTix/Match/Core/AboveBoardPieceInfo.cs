/*
 * Serializable layout data for an above-board piece: its cell, layer, type and an optional bonus
 * piece to create, with Name derived from the type. The ShouldSerialize methods, which Json.NET
 * calls by naming convention, leave out a layer of 0, the Gem type and a null bonus. As a result,
 * default values are omitted from saved JSON.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;

namespace EvtaTix.Match.Core
{
    public class AboveBoardPieceInfo : ObjectInfo
    {
        private int _layer;
        private BoardPieceType _type;
        private BoardPieceInfo _bonusToCreate;
        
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
        
        public BoardPieceInfo BonusToCreate
        {
            get { return _bonusToCreate; }
            set { _bonusToCreate = value; }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        public override string Name
        {
            // Name is computed from Type and excluded from JSON, so it cannot disagree with the
            // stored type.
            get { return Type.ToString(); }
        }

        public AboveBoardPieceInfo(int row, int column, int layer, BoardPieceType type, BoardPieceInfo newPiece = null)
            : base(row, column, type.ToString())
        {
            Type = type;
            Layer = layer;
            BonusToCreate = newPiece;
        }

        /// <summary>
        /// Copy constructor; BonusToCreate is passed by reference, so the copy and the source share
        /// the same bonus object.
        /// </summary>
        public AboveBoardPieceInfo(AboveBoardPieceInfo info): 
            this(info.Row, info.Column, info.Layer, info.Type, info.BonusToCreate)
        { }

        public AboveBoardPieceInfo()
        { }
        
        public bool ShouldSerializeLayer() { return !_layer.Equals(0); }		
        public bool ShouldSerializeType() { return !_type.Equals(BoardPieceType.Gem); }
        public bool ShouldSerializeBonusToCreate() { return !(_bonusToCreate == null); }
    }
}
