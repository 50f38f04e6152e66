/*
 * Holds the data of one schedule table cell as plain get/set properties with no validation: its
 * text, CellType, Revit TableCellStyle, row and column ids, width and height, background colour,
 * font, alignments, number format and comment. One constructor sets only the text. The other also
 * sets the position, height, colour and style. Every property left unset keeps its type default,
 * zero or null.
 */
using System.Drawing;
using Autodesk.Revit.DB;
using DrawingColor = System.Drawing.Color;

namespace Quavevia.Revit.DB
{
    public class McCell
    {
        #region Fields

        private string _cell_value;
        private CellType _cell_type;
        private TableCellStyle _ts;

        public string Value
        {
            get
            {
                return _cell_value;
            }
            set
            {
                _cell_value = value;
            }
        }

        public CellType CellType { get => _cell_type; set => _cell_type = value; }
        public TableCellStyle TableCellStyle { 
            get 
            { 
                return _ts;
            } 
            set 
            {
                _ts = value;
            }
        }

        private int _intColumnId;
        private int _intRowId;
        private double _dblWidth;
        private double _dblHeight;
        /// <summary>
        /// Stays at default(Color), which equals Color.Empty, when the value-only constructor is
        /// used.
        /// </summary>
        private DrawingColor _clr_backgorund;

        private McFont _font;
        private HorizontalAlignment _horAlignment;
        private VerticalAlignment _verAlignment;

        public int ColumnId
        #region ColumnId
        {
            set
            {
                _intColumnId = value;
            }

            get
            {
                return _intColumnId;
            }
        }
        #endregion

        public int RowId
        #region RowId
        {
            set
            {
                _intRowId = value;
            }

            get
            {
                return _intRowId;
            }
        }
        #endregion

        public double Width
        #region Width
        {
            set
            {
                _dblWidth = value;
            }

            get
            {
                return _dblWidth;
            }
        }
        #endregion

        public double Height
        #region Height
        {
            set
            {
                _dblHeight = value;
            }

            get
            {
                return _dblHeight;
            }
        }
        #endregion

        public DrawingColor BackGroundColor
        #region BackGroundColor
        {
            set
            {
                _clr_backgorund = value;
            }

            get
            {
                return _clr_backgorund;
            }
        }
        #endregion

        public McFont Font
        #region Font
        {
            set
            {
                _font = value;
            }

            get
            {
                return _font;
            }
        }
        #endregion

        public HorizontalAlignment HorizontalAlignment
        #region HorizontalAlignment
        {
            set
            {
                _horAlignment = value;
            }

            get
            {
                return _horAlignment;
            }
        }
        #endregion

        public VerticalAlignment VerticalAlignment
        #region VerticalAlignment
        {
            set
            {
                _verAlignment = value;
            }

            get
            {
                return _verAlignment;
            }
        }
        #endregion

        #endregion

        #region Properties

        #region NumberFormat
        /// <summary>
        /// Stored as the string given; this class never applies it to Value.
        /// </summary>
        private string _strNumberFormat;

        public string NumberFormat
        {
            set
            {
                _strNumberFormat = value;
            }

            get
            {
                return _strNumberFormat;                
            }
        }
        #endregion

        #region Comment
        private string _strComment;

        public string Comment
        {
            set
            {
                _strComment = value;
            }

            get
            {
                return _strComment;
            }
        }
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Only the text is set here. ColumnId, RowId, Width and Height stay 0, and Font,
        /// TableCellStyle, NumberFormat and Comment stay null until assigned.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public McCell(string value)
        {
            _cell_value = value;
        }

        /// <summary>
        /// Takes the row before the column, so McCell(2, 5, "A", 0.5, color, ts) gives RowId 2 and
        /// ColumnId 5. Width, Font, the alignments, CellType, NumberFormat and Comment are not set
        /// here and keep their defaults.
        /// </summary>
        public McCell(int rowid, int columnId, string value, double height, DrawingColor color, TableCellStyle ts)
        {
            _intColumnId = columnId;
            _intRowId = rowid;
            _dblHeight = height;
            _cell_value = value;
            _clr_backgorund = color;
            _ts = ts;
        }

        #endregion Constructor
    }
}
