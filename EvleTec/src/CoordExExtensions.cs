/*
 * Extension methods that prepare an AutoCAD drawing for coordinate extraction and then read and
 * write its point markers. CoordEx_SetEnvironment creates the text style, the marker block
 * definition with its four attributes, and the marker layer when they are absent, and makes that
 * layer and ByLayer settings current. CoordEx_InsertBlockReference can then place references whose
 * attributes are copied from the definition and filled by tag. Markers are found again by block
 * name plus layer, either across a whole space or only where they lie on a polyline. A table style
 * and the header and fill methods lay points out in repeating column groups, and the string and
 * number helpers format values as invariant decimals, station labels and zero-padded 16-character
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using static EvleTec.DwgSubroutines;

namespace EvleTec
{
    public static class CoordExExtensions
    {

        /// <summary>
        /// Returns the id of the "CoordEx_TimesNewRoman" text style, creating it on first call; an
        /// existing style of that name is returned as is, so later changes to the settings below do
        /// not reach drawings that already hold it.
        /// </summary>
        public static ObjectId CoordEx_SetTextStyle(this Database db, Transaction acTrans)
        {
            // Opened for read; the table is upgraded to write only when a record has to be added.
            TextStyleTable pTxsytbl = (TextStyleTable)acTrans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
            // Create a text style to draw the text with.
            if (!(pTxsytbl.Has("CoordEx_TimesNewRoman")))
            {
                TextStyleTableRecord pTstr = new TextStyleTableRecord();
                pTstr.Name = "CoordEx_TimesNewRoman";
                // A height of 0 leaves the style's height variable, so each attribute and table
                // cell keeps the height it sets itself.
                pTstr.TextSize = 0;
                pTstr.XScale = 0.8;
                string ts_filename = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\times.ttf";
                // The font file is assigned only when it exists in the system Fonts folder;
                // otherwise the record keeps its default font file.
                if (File.Exists(ts_filename))
                {
                    pTstr.FileName = ts_filename;
                }

                pTxsytbl.UpgradeOpen();
                pTxsytbl.Add(pTstr);
                acTrans.AddNewlyCreatedDBObject(pTstr, true);
            }
            
            // Indexing by name works for both branches because the new record was added to the
            // table above.
            return pTxsytbl["CoordEx_TimesNewRoman"];
        }

        /// <summary>
        /// Ensures the marker block exists: a unit-diameter circle at the origin plus four
        /// annotative attribute definitions. The text style is resolved first because every
        /// attribute definition needs its id. An existing block of the same name is left untouched,
        /// so its geometry and attributes are not updated to match this code.
        /// </summary>
        public static void CoordEx_SetBlockDef(this Database db, Transaction acTrans)
        {
            BlockTable pBltbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);

            ObjectId TxsId = CoordEx_SetTextStyle(db, acTrans);

            if (!(pBltbl.Has(CoordExSettings.BlockName)))
            {
                // Create the block, circle and attdefs
                BlockTableRecord blkRec = new BlockTableRecord();
                blkRec.Name = CoordExSettings.BlockName;
                pBltbl.UpgradeOpen();
                pBltbl.Add(blkRec);
                acTrans.AddNewlyCreatedDBObject(blkRec, true);

                // Radius 0.5 makes a circle 1 unit across, which is scaled on insertion by
                // CoordExSettings.BlockRefScale.
                Circle pCircle = new Circle();
                pCircle.Radius = 0.5;
                pCircle.Normal = new Vector3d(0.0, 0.0, 1.0);

                pCircle.Center = new Point3d(0.0, 0.0, 0.0);
                // Entities are appended before layer and linetype are set by name, since those
                // names are resolved against the database the entity belongs to.
                blkRec.AppendEntity(pCircle);
                pCircle.Layer = "0";
                pCircle.ColorIndex = 0; // color BYBLOCK
                pCircle.Linetype = "ByBlock";
                pCircle.LinetypeScale = 1.0;
                pCircle.LineWeight = LineWeight.ByBlock;

                // ID attribute: placed at (0.7, 0.7), up and right of the circle, and the only one
                // of the four defined visible.
                AttributeDefinition attdef = new AttributeDefinition(new Point3d(-0.7 + 1.4, -0.7 + 1.4, 0), "", CoordExSettings.IDTag, "", TxsId);
                blkRec.AppendEntity(attdef);
                attdef.Layer = "0";
                attdef.ColorIndex = 0;  // color BYBLOCK
                attdef.Linetype = "ByBlock";
                attdef.LinetypeScale = 1.0;
                attdef.LineWeight = LineWeight.ByBlock;
                attdef.Annotative = AnnotativeStates.True;
                // Set the properties of the attribute
                attdef.Justify = AttachmentPoint.MiddleCenter;
                // With MiddleCenter justification the alignment point, not the position, decides
                // where the text sits, so both are given the same point.
                attdef.AlignmentPoint = new Point3d(-0.7 + 1.4, -0.7 + 1.4, 0);
                attdef.Height = 2.0;
                attdef.Rotation = 0;
                attdef.WidthFactor = 0.8;
                attdef.Oblique = 0;
                // Preset attributes take their default value without prompting when a reference is
                // inserted.
                attdef.Preset = true;
                attdef.Invisible = false;
                attdef.Constant = false;
                attdef.Verifiable = false;
                attdef.LockPositionInBlock = false;
                // The circle is registered with the transaction only here, after it has been
                // appended and styled; a new database object must be registered once before the
                // transaction ends.
                acTrans.AddNewlyCreatedDBObject(pCircle, true);
                acTrans.AddNewlyCreatedDBObject(attdef, true);

                // Code attribute: centred below the circle at (0.7, -1.5); defined invisible, but
                // CoordEx_SetBlockRefAttribRefsValues sets its visibility per reference from
                // CoordExSettings.CodeVisible.
                attdef = new AttributeDefinition(new Point3d(-0.7 + 1.4, -1.5, 0), "", CoordExSettings.CodeTag, "", TxsId);
                blkRec.AppendEntity(attdef);
                attdef.Layer = "0";
                attdef.ColorIndex = 0;  // color BYBLOCK
                attdef.Linetype = "ByBlock";
                attdef.LinetypeScale = 1.0;
                attdef.LineWeight = LineWeight.ByBlock;
                attdef.Annotative = AnnotativeStates.True;
                // Set the properties of the attribute
                attdef.Justify = AttachmentPoint.MiddleCenter;
                attdef.AlignmentPoint = new Point3d(-0.7 + 1.4, -1.5, 0);
                attdef.Height = 1.5;
                attdef.Rotation = 0;
                attdef.WidthFactor = 0.8;
                attdef.Oblique = 0;
                attdef.Preset = true;
                attdef.Invisible = true;
                attdef.Constant = false;
                attdef.Verifiable = false;
                attdef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(attdef, true);

                // Station attribute: left-justified at (-0.7, 0), so the text starts at the
                // circle's left edge and runs right through it; its visibility is likewise set per
                // reference.
                attdef = new AttributeDefinition(new Point3d(-0.7, 0, 0), "", CoordExSettings.StationOnAxisTag, "", TxsId);
                blkRec.AppendEntity(attdef);
                attdef.Layer = "0";
                attdef.ColorIndex = 0;  // color BYBLOCK
                attdef.Linetype = "ByBlock";
                attdef.LinetypeScale = 1.0;
                attdef.LineWeight = LineWeight.ByBlock;
                attdef.Annotative = AnnotativeStates.True;
                // Set the properties of the attribute
                attdef.Justify = AttachmentPoint.MiddleLeft;
                attdef.AlignmentPoint = new Point3d(-0.7, 0, 0);
                attdef.Height = 1.5;
                attdef.Rotation = 0;
                attdef.WidthFactor = 0.8;
                attdef.Oblique = 0;
                attdef.Preset = true;
                attdef.Invisible = true;
                attdef.Constant = false;
                attdef.Verifiable = false;
                attdef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(attdef, true);

                // TYPE attribute: tag written literally here and matched by the same literal in
                // CoordEx_SetBlockRefAttribRefsValues and the table code, so the three must stay
                // equal.
                attdef = new AttributeDefinition(new Point3d(-0.7, -2, 0), "", "TYPE", "", TxsId);
                blkRec.AppendEntity(attdef);
                attdef.Layer = "0";
                attdef.ColorIndex = 0;  // color BYBLOCK
                attdef.Linetype = "ByBlock";
                attdef.LinetypeScale = 1.0;
                attdef.LineWeight = LineWeight.ByBlock;
                attdef.Annotative = AnnotativeStates.True;
                // Set the properties of the attribute
                attdef.Justify = AttachmentPoint.MiddleLeft;
                attdef.AlignmentPoint = new Point3d(-0.7, -2, 0);
                attdef.Height = 1;
                attdef.Rotation = 0;
                attdef.WidthFactor = 0.8;
                attdef.Oblique = 0;
                attdef.Preset = true;
                attdef.Invisible = true;
                attdef.Constant = false;
                attdef.Verifiable = false;
                attdef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(attdef, true);
                
            }
        }

        /// <summary>
        /// Returns the id of the named table style, creating it once with the same margins, string
        /// data type, centred alignment, text style and height for the data, header and title cell
        /// styles.
        /// </summary>
        public static ObjectId CoordEx_SetTableStyle(this Database db, Transaction acTrans)
        {
            //make sure the table style (formating) is added to the dwg drawing
            ObjectId TableStyleID = ObjectId.Null;
            // Opened for write up front because SetAt may add an entry below.
            DBDictionary TableStylesDict = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);
            double TableTextHeight = CoordExSettings.TableTextHeight;
            // Margins are one third of the text height; for example a height of 2.4 gives margins
            // of 0.8 on every side of a cell.
            double TableMargin = TableTextHeight / 3.0;
            // The text style must exist before the table style can point its cell styles at it.
            ObjectId TxsId = CoordEx_SetTextStyle(db, acTrans);

            if (!(TableStylesDict.Contains(CoordExSettings.TableStyleName)))
            {
                TableStyle pDataTblStyl = new TableStyle();
                // "_DATA", "_HEADER" and "_TITLE" name the table style's built-in cell styles, so
                // each block of settings below applies to one row kind.
                pDataTblStyl.SetMargin(CellMargins.Bottom, TableMargin, "_DATA");
                pDataTblStyl.SetMargin(CellMargins.Left, TableMargin, "_DATA");
                pDataTblStyl.SetMargin(CellMargins.Right, TableMargin, "_DATA");
                pDataTblStyl.SetMargin(CellMargins.Top, TableMargin, "_DATA");

                pDataTblStyl.SetDataType(DataType.CharString,
                    UnitType.Distance,
                    RowType.DataRow);

                pDataTblStyl.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                pDataTblStyl.SetTextStyle(TxsId, (int)RowType.DataRow);
                pDataTblStyl.SetTextHeight(TableTextHeight, (int)RowType.DataRow);

                // Set table's header propeties
                pDataTblStyl.SetMargin(CellMargins.Bottom, TableMargin, "_HEADER");
                pDataTblStyl.SetMargin(CellMargins.Left, TableMargin, "_HEADER");
                pDataTblStyl.SetMargin(CellMargins.Right, TableMargin, "_HEADER");
                pDataTblStyl.SetMargin(CellMargins.Top, TableMargin, "_HEADER");

                pDataTblStyl.SetDataType(DataType.CharString,
                    UnitType.Distance,
                    RowType.HeaderRow);

                pDataTblStyl.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                pDataTblStyl.SetTextStyle(TxsId, (int)RowType.HeaderRow);
                pDataTblStyl.SetTextHeight(TableTextHeight, (int)RowType.HeaderRow);

                // Set table's title propeties
                pDataTblStyl.SetMargin(CellMargins.Bottom, TableMargin, "_TITLE");
                pDataTblStyl.SetMargin(CellMargins.Left, TableMargin, "_TITLE");
                pDataTblStyl.SetMargin(CellMargins.Right, TableMargin, "_TITLE");
                pDataTblStyl.SetMargin(CellMargins.Top, TableMargin, "_TITLE");

                pDataTblStyl.SetDataType(DataType.CharString,
                    UnitType.Distance,
                    RowType.TitleRow);

                pDataTblStyl.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                pDataTblStyl.SetTextStyle(TxsId, (int)RowType.TitleRow);
                pDataTblStyl.SetTextHeight(TableTextHeight, (int)RowType.TitleRow);

                // SetAt both stores the new style under its name and returns its id.
                TableStyleID = TableStylesDict.SetAt(CoordExSettings.TableStyleName, pDataTblStyl);
                acTrans.AddNewlyCreatedDBObject(pDataTblStyl, true);
            }
            else
            {
                // An existing style is returned without reapplying any of the settings above.
                TableStyleID = TableStylesDict.GetAt(CoordExSettings.TableStyleName);
            }

            TableStylesDict.Dispose();
            return TableStyleID;
        }


        /// <summary>
        /// Prepares the drawing before markers are placed: the block definition and text style,
        /// snap settings, and the marker layer made current with ByLayer linetype, lineweight,
        /// colour and transparency. Because SetDatabaseDefaults on new references reads these
        /// current values, this should run before CoordEx_InsertBlockReference.
        /// </summary>
        public static void CoordEx_SetEnvironment(this Database db, Transaction acTrans)
        {
            
            //Block def
            db.CoordEx_SetBlockDef(acTrans);

            //Set snap
            SetSnap(db,1.0,false);
            //Check, if not exist create proper layer
            SetLayer(db, acTrans, CoordExSettings.Layer, 7, "continuous", -3, "Coordinate Extractor points layer",true);
            //set current linetype as ByLayer
            SetLinetype(db, acTrans, "ByLayer",true);
            //Set current lineweight ByLayer
            db.Celweight = LineWeight.ByLayer;
            //Set current color ByLayer
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
            // Set the current linetype scale 
            db.Celtscale = 1.0;
            // Set current transparency
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);

            // Set elevation to 0.0
            db.Elevation = 0.0;

        }

        /// <summary>
        /// Places one marker into the given space and fills its attributes. The reference is added
        /// to the space and the transaction first, then gets attribute references copied from every
        /// attribute definition in BlockDef, and only then are values written by tag. BlockDef is
        /// expected to be the marker definition, or the ID, code, station and TYPE values have no
        /// tags to land in.
        /// </summary>
        public static void CoordEx_InsertBlockReference(this Database db, Transaction acTrans, BlockTableRecord CurSpace, BlockTableRecord BlockDef, Point3d Position, string ID, string CODE, string STATION, string TYPE)
        {

            //Insert block reference to current dwg
            BlockReference pBlkRef = new BlockReference(Position, BlockDef.ObjectId);
            // Uniform scale on all three axes from the settings, applied before
            // SetDatabaseDefaults, which sets properties such as layer and colour from the
            // drawing's current values.
            pBlkRef.ScaleFactors = new Scale3d(CoordExSettings.BlockRefScale);
            pBlkRef.SetDatabaseDefaults();
            CurSpace.AppendEntity(pBlkRef);
            acTrans.AddNewlyCreatedDBObject(pBlkRef, true);

            pBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, BlockDef);

            //Assign attrib values
            pBlkRef.CoordEx_SetBlockRefAttribRefsValues(acTrans, ID, CODE, STATION, TYPE);
        }
        
        /// <summary>
        /// Writes the four values into a reference's attributes, matched by tag. Attributes are
        /// opened for read and upgraded only when something differs, so unchanged attributes are
        /// never opened for write. Tags other than the four handled here are left alone.
        /// </summary>
        public static void CoordEx_SetBlockRefAttribRefsValues(this BlockReference b,Transaction acTrans, string ID, string CODE, string STATION, string TYPE)
        {
            //Set block reference attrib values
            foreach (ObjectId attRefId in b.AttributeCollection)
            {
                AttributeReference pAtt = (AttributeReference)acTrans.GetObject(attRefId,OpenMode.ForRead);
                string tag = pAtt.Tag;
                if (tag == CoordExSettings.IDTag)
                {
                    if(pAtt.TextString != ID)
                    {
                        pAtt.UpgradeOpen();
                        pAtt.TextString = ID;
                    }
                }
                else if(tag == CoordExSettings.CodeTag)
                {
                    // Invisible equal to the Visible setting means the visibility is out of step;
                    // for example CodeVisible true with Invisible true triggers the update, which
                    // sets Invisible to false.
                    if(pAtt.TextString != CODE || pAtt.Invisible == CoordExSettings.CodeVisible)
                    {
                        pAtt.UpgradeOpen();
                        pAtt.TextString = CODE;
                        pAtt.Invisible =  !CoordExSettings.CodeVisible;
                    }
                }
                else if(tag == CoordExSettings.StationOnAxisTag)
                {
                    if (pAtt.TextString != STATION || pAtt.Invisible == CoordExSettings.StationOnAxisVisible)
                    {
                        pAtt.UpgradeOpen();
                        pAtt.TextString = STATION;
                        pAtt.Invisible =  !CoordExSettings.StationOnAxisVisible;
                    }
                }
                else if(tag == "TYPE")
                {
                    if(pAtt.TextString != TYPE)
                    {
                        pAtt.UpgradeOpen();
                        pAtt.TextString = TYPE;
                    }
                }
            }
        }


        /// <summary>
        /// Collects the ids of every marker in the given space: block references whose name is the
        /// marker block and whose layer is the marker layer. A reference of that block on any other
        /// layer is not returned.
        /// </summary>
        public static ObjectIdCollection CoordEx_GetBlkRefIDs(this BlockTableRecord CurSpace,Transaction acTrans)
        {
            // Only the place markers in the given space are collected.

            // Selection of all points. Includes PlaceMarkers which overlap.
            ObjectIdCollection OIDs = new ObjectIdCollection();

            string BlockName = CoordExSettings.BlockName;
            string LayerName = CoordExSettings.Layer;

            foreach (ObjectId id in CurSpace)
            {
                // Checking the DXF class name before opening avoids opening entities that are not
                // block references.
                if (id.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                    if (br.Name == BlockName && br.Layer == LayerName)
                    {
                        OIDs.Add(id);

                    }
                }
            }


            return OIDs;
        }

        /// <summary>
        /// Returns the distance along the polyline at each vertex, in vertex order; for vertices
        /// (0,0), (3,4), (3,10) the result is 0, 5, 11.
        /// </summary>
        public static List<double> GetDistancesAtVertexes(this Polyline p)
        {
            List<double> Distances = new List<double>();
            for (int i = 0; i < p.NumberOfVertices; i++)
            {
                Distances.Add(p.GetDistAtPoint(p.GetPoint3dAt(i)));
            }
            return Distances;
        }

        /// <summary>
        /// Maps each marker in the polyline's own space to its insertion point, keeping only
        /// markers lying on the polyline. The space is taken from the polyline's owner, so markers
        /// in other spaces are never considered.
        /// </summary>
        public static Dictionary<ObjectId, Point3d> CoordEx_GetBlkRefIDsPositionsOnPolyline(this Polyline p,Transaction acTrans)
        {
            Dictionary<ObjectId, Point3d> Positions = new Dictionary<ObjectId, Point3d>();
            BlockTableRecord CurSpace = (BlockTableRecord)acTrans.GetObject(p.OwnerId, OpenMode.ForRead);
            //Selection of all points lying on the polyline
            string BlockName = CoordExSettings.BlockName;
            string LayerName = CoordExSettings.Layer;

            foreach (ObjectId id in CurSpace)
            {
                if (id.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                    if (br.Name == BlockName && br.Layer == LayerName)
                    {
                        // Closest point without extending the curve, so markers on the polyline's
                        // extension beyond its ends are excluded; the distance is measured in 3D,
                        // so a Z difference larger than the 0.0001 tolerance also excludes a
                        // marker.
                        if(p.GetClosestPointTo(br.Position,false).DistanceTo(br.Position) <= 0.0001)
                            Positions.Add(id, br.Position);
                    }
                }
            }

            return Positions;
        }

        /// <summary>
        /// Builds the header rows of a table arranged as repeated column groups: row 0 is merged
        /// across all columns, row 1 gets one merged TableHeader cell per group, and row 2 gets a
        /// label per column from its type code. DataColumnsWidth needs at least as many entries as
        /// DataColumnsType, since it is indexed by position within a group.
        /// </summary>
        public static void CoordEx_SetTableHeaderColumns(this Table tbl, string[] DataColumnsType, int[] DataColumnsWidth)
        {
            //make repeating header structures, For example ID, X, Y in case of IP-101,Nu3 export or ID,X,Y,ID,X,Y in case of a generic table.
            int dctlc = DataColumnsType.Length; //how many elements there is in one structure.
            int cnt = tbl.Columns.Count; //how many collumns are in table in general regardless of structures.

            // insert table title over all columns;

            CellRange crange = CellRange.Create(tbl, 0, 0, 0, cnt - 1);
            // Only the merge is done for row 0; its text is not set here.
            tbl.MergeCells(crange);

            //loop the structures
            for (int Cstruc = 0; dctlc + Cstruc <= cnt; Cstruc = Cstruc + dctlc)
            {
                //insert basic ID header
                CellRange crangeID = CellRange.Create(tbl, 1, Cstruc, 1, Cstruc + dctlc - 1);
                tbl.MergeCells(crangeID);
                tbl.Cells[1, Cstruc].TextString = CoordExSettings.TableHeader;
                //loop the structures inner columns
                for (int Ccol = 0; Ccol <= dctlc - 1; Ccol++)
                {
                    int Cpos = Ccol + Cstruc;
                    //apply collumns width
                    tbl.Columns[Cpos].Width = DataColumnsWidth[Ccol];
                    //apply collumns header title
                    
                    switch (DataColumnsType[Ccol])
                    {
                        case "C":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderC;
                            break;
                        case "X":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderX;
                            break;
                        case "Y":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderY;
                            break;
                        case "Z":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderZ;
                            break;
                        case "ID":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderID;
                            break;

                        case "S":
                            tbl.Cells[2, Cpos].TextString = CoordExSettings.TableHeaderS;
                            break;
                        case "T":
                            tbl.Cells[2, Cpos].TextString = "TYPE";
                            break;

                        // An unrecognised type code leaves that header cell empty.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes points into data rows starting at row 3 (below the three header rows), filling
        /// one column group top to bottom before moving right to the next group. The layout must
        /// match CoordEx_SetTableHeaderColumns, since the same DataColumnsType decides which value
        /// goes in which column.
        /// </summary>
        public static void CoordEx_FillTable(this Table tbl, List<CoordExPoint_StringNumber> CoordExPointColl, string[] DataColumnsType, int DigitsAfterDecimal)
        {
            int dctlc = DataColumnsType.Length;
            // Only the first character is used, so TableDecimalSymbol must be non-empty.
            string DecimalSymbol = CoordExSettings.TableDecimalSymbol;
            int RowPtr = 3, ColumnPtr = 0;
            int RowEnd = tbl.Rows.Count - 1;

            foreach (var pnt in CoordExPointColl)
            {
                // Coordinates are formatted with an invariant '.' and then switched to the table's
                // decimal symbol; for example 12.3456 with 2 digits and symbol ',' becomes
                // "12,35".
                string X = pnt.Position.X.AsString(DigitsAfterDecimal).Replace('.', DecimalSymbol[0]);
                string Y = pnt.Position.Y.AsString(DigitsAfterDecimal).Replace('.', DecimalSymbol[0]);
                string Z = pnt.Position.Z.AsString(DigitsAfterDecimal).Replace('.', DecimalSymbol[0]);

                string S = pnt.Station.Replace('.', DecimalSymbol[0]);

                

                // Once the pointer passes the last column, the remaining points are read but not
                // written.
                if (ColumnPtr < tbl.Columns.Count)
                {
                    for (int c = 0; c < dctlc; c++)
                    {
                        switch (DataColumnsType[c])
                        {
                            case "C":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = pnt.Code;
                                break;
                            case "X":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = X;
                                break;
                            case "Y":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = Y;
                                break;
                            case "Z":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = Z;
                                break;
                            case "ID":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = pnt.Number;
                                break;
                            case "S":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = S;
                                break;
                            case "T":
                                tbl.Cells[RowPtr, ColumnPtr + c].TextString = pnt.Type;
                                break;
                            default:
                                break;
                        }
                    }
                    // Example with rows 3 to 7 (five data rows), groups of 3 columns and 6
                    // columns: points 1 to 5 fill columns 0 to 2, points 6 to 10 fill columns 3 to
                    // 5, and points 11 onward are not written.
                    if (RowPtr < RowEnd)
                    {
                        RowPtr++;
                    }
                    else
                    {
                        ColumnPtr += dctlc;
                        RowPtr = 3;
                    }
                }

            }
        }

        //attribute updating
        public static Dictionary<string, string> GetAllAttribRefValues(this BlockReference BlockRef,Transaction acTrans)
        {
            // Keyed by tag; a reference holding two attributes with the same tag makes Add throw
            // an ArgumentException.
            Dictionary<string, string> AttribRefsValues = new Dictionary<string, string>();
            //Get block reference attrib values
            foreach (ObjectId attRefId in BlockRef.AttributeCollection)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(attRefId, OpenMode.ForRead);

                AttribRefsValues.Add(ar.Tag,ar.TextString );

            }
            return AttribRefsValues;
        }

        /// <summary>
        /// Returns the first attribute whose tag equals Tag exactly (case-sensitive), opened in the
        /// given mode, or null when no attribute matches.
        /// </summary>
        public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag, OpenMode mode)
        {
            //Find block reference attrib by tag
            AttributeReference ar = null;
            foreach (ObjectId attRefId in BlockRef.AttributeCollection)
            {
                ar = (AttributeReference)acTrans.GetObject(attRefId, mode);
                if(ar.Tag == Tag)
                    return ar;

                

            }
            return null;
        }

        /// <summary>
        /// Gives a newly created reference one attribute reference for each attribute definition in
        /// the block definition. SetAttributeFromBlock with the reference's BlockTransform carries
        /// each definition's position into the reference's location, scale and rotation, and each
        /// new attribute is registered with the transaction.
        /// </summary>
        public static void NewBlockRefAppendAttribFromBlockDef(this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
        {
            // Go through ObjectIds
            foreach (ObjectId BlockDefId in BlockDef)
            {
                // AttributeDefinition objects are used to create new AttributeReference objects that are added to the new block reference.
                if (BlockDefId.ObjectClass.DxfName == "ATTDEF")
                {
                    AttributeDefinition attDef = (AttributeDefinition)acTrans.GetObject(BlockDefId, OpenMode.ForRead);
                    AttributeReference ar = new AttributeReference();
                    ar.SetAttributeFromBlock(attDef, NewBlockRef.BlockTransform);
                    NewBlockRef.AttributeCollection.AppendAttribute(ar);
                    acTrans.AddNewlyCreatedDBObject(ar, true);
                }
            }
        }

        /// <summary>
        /// Writes the snap system variables through the application: snap spacing equal on X and Y,
        /// base point at the origin, rectangular style and grid type, and SNAPMODE 1 or 0 from On.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            int SnapON = 0;
            if (On) SnapON = 1;

            Application.SetSystemVariable("SNAPBASE", new Point2d(0, 0));
            Application.SetSystemVariable("SNAPMODE", SnapON);
            Application.SetSystemVariable("SNAPSTYL", 0);
            Application.SetSystemVariable("SNAPTYPE", 0);
            Application.SetSystemVariable("SNAPUNIT", new Point2d(Spacing, Spacing));
        }

        /// <summary>
        /// Ensures a layer exists and optionally makes it current. An existing layer only has its
        /// linetype reassigned; its colour, lineweight and description stay as they are. A new
        /// layer gets all of them.
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, short ColorIndex, string Linetype, int LineWeight, string Description, bool SetCurrent)
        {
            LayerTable pLayTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
            LinetypeTable pLineTbl = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            LayerTableRecord pLayRec;

            if (pLayTbl.Has(Name))
            {
                pLayRec = (LayerTableRecord)acTrans.GetObject(pLayTbl[Name], OpenMode.ForWrite);
                try
                {
                    // A missing linetype is loaded from "syrozo2.lin"; any failure while loading
                    // or assigning is swallowed, leaving the layer's linetype unchanged.
                    if (!pLineTbl.Has(Linetype))
                    {
                        db.LoadLineTypeFile(Linetype, "syrozo2.lin");
                    }
                    pLayRec.LinetypeObjectId = pLineTbl[Linetype];
                }
                catch
                {
                }
            }
            else
            {
                pLayRec = new LayerTableRecord();
                pLayRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, ColorIndex);
                // The int is cast straight to the LineWeight enum, so callers pass the enum's
                // underlying value.
                pLayRec.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)LineWeight;
                pLayRec.Name = Name;
                try
                {
                    if (!pLineTbl.Has(Linetype))
                    {
                        db.LoadLineTypeFile(Linetype, "syrozo2.lin");
                    }
                    pLayRec.LinetypeObjectId = pLineTbl[Linetype];
                }
                catch
                {
                }
                pLayTbl.UpgradeOpen();
                pLayTbl.Add(pLayRec);
                acTrans.AddNewlyCreatedDBObject(pLayRec, true);
                // The description is set after the record has joined the table and the
                // transaction, because the record must belong to a database before Description can
                // be set.
                pLayRec.Description = Description;
            }
            if (SetCurrent)
            {
                // Works for both branches because the new record now has an ObjectId in the layer
                // table.
                db.Clayer = pLayRec.ObjectId;
            }
        }

        /// <summary>
        /// Loads the linetype when needed and, if asked, makes it the current linetype.
        /// </summary>
        public static void SetLinetype(this Database db, Transaction acTrans, string Linetype, bool SetCurrent)
        {
            LinetypeTable pLinTyp = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            try
            {
                if (!pLinTyp.Has(Linetype))
                {
                    // A missing linetype is loaded from "syrozo2.lin"; any failure, including
                    // that file not being found, leaves the current linetype unchanged.
                    db.LoadLineTypeFile(Linetype, "syrozo2.lin");
                }
                if (SetCurrent)
                {
                    db.Celtype = pLinTyp[Linetype];
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Returns the space new entities should go into. In a layout, when the active viewport is
        /// not the paper space viewport, work is happening inside a floating viewport, so model
        /// space is returned instead. That model space is always opened for write, whatever mode
        /// was requested.
        /// </summary>
        public static BlockTableRecord GetCurrentSpace(this Database db,Transaction acTrans,OpenMode mode)
        {
            //check are we in paper space?
            BlockTable pBlockTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            BlockTableRecord pCurSpace = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, mode);
            if ((!db.TileMode) && (db.PaperSpaceVportId != ObjectId.Null))
            {
                if(ed.CurrentViewportObjectId != db.PaperSpaceVportId)
                    pCurSpace = (BlockTableRecord)acTrans.GetObject(pBlockTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

            }

            return pCurSpace;
        }






        /// <summary>
        /// Fixed-point text with the invariant '.' separator; for example 3.14159 gives "3.14" with
        /// the default 2 digits and "3" with 0.
        /// </summary>
        public static string AsString(this double value , int digitsAfterDecimal = 2)
        {
            return value.ToString("F" + digitsAfterDecimal.ToString(),CultureInfo.InvariantCulture) ;

        }
        /// <summary>
        /// Digits only: NumberStyles.None rejects signs, spaces and separators, so "12" gives 12
        /// while "-12" or " 12" fail and return 0.
        /// </summary>
        public static int ToMyInteger(this string txt,out bool succeded)
        {
            int i ;
            succeded = int.TryParse(txt, NumberStyles.None, CultureInfo.InvariantCulture, out i);
            return i;
        }
        /// <summary>
        /// Accepts ',' or '.' as the decimal separator by turning commas into dots; a leading sign
        /// is allowed, but thousands separators and exponents are not, so "1,5" gives 1.5 and
        /// "1.234,5" fails with 0.
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            txt = txt.Replace(',', '.');
            double i;
            succeded = double.TryParse(txt, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out i);
            return i;
        }

        /// <summary>
        /// Splits a label around its last run of digits and returns that run as a number. For
        /// example "P7-b" gives 7 with prefix "P" and suffix "-b", and "0012" gives 12 with an
        /// empty prefix, so leading zeros are lost. A label with no digits gives 1, the whole text
        /// as prefix and an empty suffix.
        /// </summary>
        public static int GetStartNumbering(this string txt,out string prefix, out string sufix)
        {
            //this extends strings.
            //suppose TXT = "0009m_S_8G0012MI00155"
            //this one outputs "155" : int
            //prefix = "0009m_S_8G0012MI" : out
            //sufix  = "" : out
            int p;
            int len = txt.Length-1;
            bool found = false;

            int end = 0, start = 0;
            //started looking for number from ending.
            for (int s = len; s > -1; s--)
            {
                string txt1 = txt.Substring(s, 1);
                if (int.TryParse(txt1, NumberStyles.None, CultureInfo.InvariantCulture, out p))
                {
                    found = true;
                    end = s;
                    //found the ending digit
                    //now expand till digits process to reach startting digit.
                    if (s > 0)
                    {
                        //expand from the actualy found.
                        for (int t3 = s - 1; t3 > -1; t3--)
                        {
                            string txt2 = txt.Substring(t3, 1);
                            if (!int.TryParse(txt2, NumberStyles.None, CultureInfo.InvariantCulture, out p))
                            {
                                start = t3 + 1;
                                break;
                            }
                            if (t3 == 0)
                            {//if started from the very beginning.
                                start = 0;
                                break;
                            }
                        }
                        //break digit finding.
                        break;
                    }
                    else
                    {//stop at the very beginning.
                        start = s;
                        break;
                    }
                }
            }

            if (found)
            {
                p = int.Parse(txt.Substring(start, end - start + 1));
                prefix = txt.Substring(0, start);
                if (end < len)
                {
                    // Takes every character after the run; len - end is their count because len is
                    // the last index.
                    sufix = txt.Substring(end + 1, len - end);
                }
                else
                {
                    sufix = "";
                }
            }
            else//no number found.
            {
                p = 1;//set to one in case no number exists in the string.
                prefix = txt;
                sufix = "";
            }

            return p;
        }
        /// <summary>
        /// Formats a distance as a station label: the value is rounded to the given digits, its
        /// whole part is split with a "+" by the int overload, and the fraction is added after
        /// TableDecimalSymbol. For example 12345.678 with 2 digits gives "123+45" plus the symbol
        /// and "68". With 0 digits there is no '.' in the text, so no fraction is added.
        /// </summary>
        public static string GetStationNumber(this double d, int DigitsAfterDecimal, int baseLenght = 2)
        {
            string res = "";

            string[] st = d.AsString(DigitsAfterDecimal).Split('.');
            bool success;
            res = st[0].ToMyInteger(out success).GetStationNumber(baseLenght);
            if (st.Length > 1)
            {
                res = res + CoordExSettings.TableDecimalSymbol + st[1];
            }

            return res;
        }

        /// <summary>
        /// Puts a "+" before the last baseLenght digits, padding short numbers with "0+": 12345
        /// gives "123+45", 45 gives "0+45" and 7 gives "0+7".
        /// </summary>
        public static string GetStationNumber(this int i,int baseLenght = 2)
        {
            string res = i.ToString();
            int L = res.Length;
            if (L <= baseLenght)
            {
                res = "0+" + res;
            }
            else
            {
                string part2 = res.Substring(L - baseLenght, baseLenght);
                res = res.Substring(0, L - baseLenght) + "+" + part2;
            }
            return res;
        }

        /// <summary>
        /// Pads on the left with zeros to 16 characters; longer text is returned unchanged.
        /// </summary>
        public static string ToGSI16format(this string txt)
        {
            return txt.PadLeft(16, '0');
        }
        public static string ToGSI16format(this double d, int DigitsAfterDecimal)
        {
            // Rounds to the given digits, then writes the value in thousandths as a whole number
            // padded to 16 characters; for example 12.3456 with 3 digits becomes 12346 and then
            // "0000000000012346".
            return (Math.Round(d, DigitsAfterDecimal) * 1000.0).AsString(0).PadLeft(16, '0');
        }
    }
}
