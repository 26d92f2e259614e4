/*
 * Plain data describing one board piece: its grid position comes from ObjectInfo, plus layer,
 * type, up to three colours, match and move flags and an optional piece to create. The copy
 * constructor copies each field, but PieceToCreate is shared by reference. Name is computed from
 * type, colours and flags. The ShouldSerialize methods follow the Json.NET convention, so each
 * property is written only when it differs from its default.
 */
using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{    
    public class BoardPieceInfo : ObjectInfo
    {
        /// <summary>
        /// These initial values, 1, true and true, equal the defaults the ShouldSerialize methods
        /// test, so omitted fields read back as the same values.
        /// </summary>
        private int _layer = 1;
        private BoardPieceType _type;
        private BoardPieceColor _color;
        private bool _isMatchable = true;
        private bool _isMovable = true;
        private BoardPieceInfo _pieceToCreate;
        private BoardPieceColor _secondaryColor;
        private BoardPieceColor _thirdColor;

        /// <summary>
        /// PieceToCreate is passed by reference, so the copy and the source share one nested info.
        /// </summary>
        public BoardPieceInfo(BoardPieceInfo info):this(info.Row, info.Column, info.Layer, info.Type, info.Color, info.IsMatchable, info.IsMovable,
            info.PieceToCreate, info.SecondaryColor, info.ThirdColor)
        {
        }

        public BoardPieceInfo(int row, int col, int layer, BoardPieceType newType, BoardPieceColor newColor, bool matchable = true, bool movable = true, BoardPieceInfo newPiece = null, BoardPieceColor secondaryColor = BoardPieceColor.RandomColor, BoardPieceColor thirdColor = BoardPieceColor.RandomColor)
            : base()
        {
            Row = row;
            Column = col;
            Layer = layer;
            Type = newType;
            Color = newColor;
            IsMatchable = matchable;
            IsMovable = movable;
            PieceToCreate = newPiece;
            SecondaryColor = secondaryColor;
            ThirdColor = thirdColor;
        }

        /// <summary>
        /// Parameterless constructor; fields keep their initial values, and anything not yet
        /// assigned keeps its default.
        /// </summary>
        public BoardPieceInfo() : base()
        {
            return;
        }

        public int Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
            }
        }

        public BoardPieceType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public BoardPieceColor Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        public bool IsMatchable
        {
            get
            {
                return _isMatchable;
            }
            set
            {
                _isMatchable = value;
            }
        }

        public bool IsMovable
        {
            get
            {
                return _isMovable;
            }
            set
            {
                _isMovable = value;
            }
        }

        public BoardPieceInfo PieceToCreate
        {
            get
            {
                return _pieceToCreate;
            }
            set
            {
                _pieceToCreate = value;
            }
        }

        public BoardPieceColor SecondaryColor
        {
            get
            {
                return _secondaryColor;
            }
            set
            {
                _secondaryColor = value;
            }
        }

        public BoardPieceColor ThirdColor
        {
            get
            {
                return _thirdColor;
            }
            set
            {
                _thirdColor = value;
            }
        }

        /// <summary>
        /// Excluded from JSON because it is always computed from other fields.
        /// </summary>
        [JsonIgnore]
        public override string Name
        {
            get
            {
                // The branches rely on enum order. Types up to Blocker combine the primary colour
                // with the type name, and types after that up to CageBlocker use SecondaryColor
                // instead.
                if (Type <= BoardPieceType.Blocker)
                {
                    return Color.ToString() + Type.ToString();
                }
                else if (Type <= BoardPieceType.CageBlocker)
                {
                    return SecondaryColor.ToString() + Type.ToString();
                }
                else if (Type.Equals(BoardPieceType.MultiLayeredBlocker))
                {
                    // A movable, matchable piece with layer 3 gives "3LayeredMatchableMovable". An
                    // immovable, non-matchable one gives "MLayeredNonMatchableImmovable" whatever
                    // its layer.
                    var match = IsMatchable ? "Matchable" : "NonMatchable";
                    var moves = IsMovable ? "Movable" : "Immovable";
                    var layers = (IsMovable ? Layer.ToString() : "M") + "Layered";
                    return layers + match + moves;
                }
                else if (Type.Equals(BoardPieceType.ColorWheel))
                {
                    // Layer 5 gives "FiveColorWheel"; any other layer gives "SixColorWheel".
                    return (Layer == 5 ? "Five" : "Six") + Type.ToString();
                }
                else if (Type.Equals(BoardPieceType.ColorMatchable))
                {
                    return IsMovable ? "ColorMovable" : "ColorImmovable";
                }
                else
                {
                    return Type.ToString();
                }
            }
        }

        /// <summary>
        /// Json.NET calls each ShouldSerialize method to decide whether to write the matching
        /// property, which keeps default values out of the output.
        /// </summary>
        public bool ShouldSerializeIsMovable()
        {
            bool defaultValue = true;
            return !_isMovable.Equals(defaultValue);
        }

        public bool ShouldSerializeIsMatchable()
        {
            bool defaultValue = true;
            return !_isMatchable.Equals(defaultValue);
        }

        public bool ShouldSerializeType()
        {
            BoardPieceType defaultValue = BoardPieceType.Gem;
            return !_type.Equals(defaultValue);
        }

        public bool ShouldSerializeColor()
        {
            BoardPieceColor defaultValue = BoardPieceColor.RandomColor;
            return !_color.Equals(defaultValue);
        }

        /// <summary>
        /// A null PieceToCreate is left out of the JSON entirely.
        /// </summary>
        public bool ShouldSerializePieceToCreate()
        {
            return _pieceToCreate == null ? false : true;
        }

        public bool ShouldSerializeLayer()
        {
            var defaultValue = 1;
            return !_layer.Equals(defaultValue);
        }

        public bool ShouldSerializeSecondaryColor()
        {
            BoardPieceColor defaultValue = BoardPieceColor.RandomColor;
            return !_secondaryColor.Equals(defaultValue);
        }

        public bool ShouldSerializeThirdColor()
        {
            BoardPieceColor defaultValue = BoardPieceColor.RandomColor;
            return !_thirdColor.Equals(defaultValue);
        }
    }
}
