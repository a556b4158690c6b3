/*
 * Gives the AutoCAD user two actions on the active drawing's layers and selection.
 * UdergroundObjectsActions asks for a keyword and then turns a group of layers on or off, or
 * selects matching entities. For the selection it takes everything on layers from one code set,
 * adds the block inserts that MyExtensions.GetPointsOnPolyline returns for several polyline and
 * insert layer groups, and makes the result the editor's pickfirst selection.
 * SelectBoundaryObjects does the same with a second code set and no insert matching. Both read
 * their layer code sets from MyCommands.DataSet.TIO and build DXF selection filters from them
 * before calling Editor.SelectAll.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Clipper2Lib;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Runs one of three actions chosen by keyword. The on and off actions change the IsOff
        /// flag of layer table records inside a committed transaction. The select action gathers
        /// object ids into one set and ends by calling SetImpliedSelection.
        /// </summary>
        public void UdergroundObjectsActions()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;

            Database db = doc.Database;

            // The shared code set drives both the layer switching and the first layer filter, so a
            // change to it changes both actions at once.
            HashSet<string> CodeList = MyCommands.DataSet.TIO.UndergroundUtilityNetworksCodes;

            // Holds the same layer names that the select action uses for its INSERT filters. The
            // on and off actions switch these layers along with CodeList, so block inserts stay
            // visible or hidden together with their networks.
            HashSet<string> addLayers = new HashSet<string> { "3156", "3222", "3223", "3225", "3256", "3322", "3323", "3325", "3356", "3422", "3423", "3425", "3456", "3522", "3523", "3525", "3556", "3856", "3922", "3956" };

            PromptKeywordOptions pKeyOpts =
                new PromptKeywordOptions("\nPasirink veiksmą :");

            // With arbitrary input allowed, text that matches no keyword still comes back with
            // status OK in StringResult. The branches below therefore test only its first letter,
            // and a string that starts with none of the three letters runs no branch.
            pKeyOpts.AllowArbitraryInput = true;
            pKeyOpts.Keywords.Add("Parinkti");
            pKeyOpts.Keywords.Add("Įjungti sluoksnius");
            pKeyOpts.Keywords.Add("Išjungti sluoksnius");
            pKeyOpts.Keywords.Default = "Parinkti";

            // The result is read only through Status and StringResult; the chosen keyword is never
            // compared as a whole word.
            PromptResult keywordResult = ed.GetKeywords(pKeyOpts);

            // A cancel or any other non-OK status ends the command before any transaction is
            // opened.
            if (keywordResult.Status != PromptStatus.OK)
            {
                return;
            }

            else if (keywordResult.StringResult.StartsWith("Į"))
            {
                // The turn-on branch. Its first-letter test comes before the plain "I" test, so
                // the two keywords that differ only in their first letter cannot fall into the
                // same branch.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The layer table is opened only for reading; each record is opened for write
                    // separately and only when it exists.
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                    foreach (string code in CodeList)
                    {
                        // Has guards the indexer, so a code with no layer in this drawing is
                        // skipped instead of throwing. A name found in both CodeList and addLayers
                        // is simply set twice.
                        if (lt.Has(code))
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[code], OpenMode.ForWrite);
                            ltr.IsOff = false;
                        }
                    }

                    foreach (string code in addLayers)
                    {
                        if (lt.Has(code))
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[code], OpenMode.ForWrite);
                            ltr.IsOff = false;
                        }
                    }

                    // Without Commit the IsOff changes are rolled back when the using block
                    // disposes the transaction.
                    tr.Commit();
                }
                // The message is written after the transaction closes, even when no listed layer
                // existed.
                ed.WriteMessage("\nInžinerinių tinklų požeminių erdvinių objektų sluoksniai įjungti.");
            }

            else if (keywordResult.StringResult.StartsWith("I"))
            {
                // The turn-off branch mirrors the turn-on branch step for step and differs only in
                // setting IsOff to true.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                    foreach (string code in CodeList)
                    {
                        if (lt.Has(code))
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[code], OpenMode.ForWrite);
                            ltr.IsOff = true;
                        }
                    }

                    foreach (string code in addLayers)
                    {
                        if (lt.Has(code))
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(lt[code], OpenMode.ForWrite);
                            ltr.IsOff = true;
                        }
                    }

                    tr.Commit();
                }
                // The message also warns the user that some objects on these layers may lie above
                // ground, since the layers are switched as a whole.
                ed.WriteMessage("\nInžinerinių tinklų požeminių erdvinių objektų sluoksniai išungti. " +
                        "\nDĖMESIO, kai kurie šiuose sluoksniuose esantys objektai gali būti antžemyje!");
            }

            else if (keywordResult.StringResult.StartsWith("P"))
            {
                // One slot per code plus an opening and a closing OR operator. With 3 codes the
                // array has length 5: index 0 is "<OR", indices 1 to 3 hold the layer names and
                // index 4 holds "OR>".
                TypedValue[] fltr = new TypedValue[CodeList.Count + 2];

                fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);

                // The counter is raised before each write, so the names fill indices 1 to Count
                // and cnt ends equal to CodeList.Count.
                int cnt = 0;

                foreach (string code in CodeList)
                {
                    cnt += 1;
                    fltr.SetValue(new TypedValue((int)DxfCode.LayerName, code), cnt);
                }

                // A set is used because the same insert can come from the first layer filter and
                // again from an insert group; duplicates collapse to one id.
                HashSet<ObjectId> allSelectedObjects = new HashSet<ObjectId>();

                // The closing operator goes at cnt + 1, which is the last slot of the array sized
                // above.
                fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), cnt + 1);

                SelectionFilter sltFltrAll = new SelectionFilter(fltr);

                PromptSelectionResult rezAll = ed.SelectAll(sltFltrAll);

                // Everything after this test depends on it. When no entity lies on a CodeList
                // layer, no insert group is searched and no selection is made, yet the closing
                // message is still written.
                if (rezAll.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject selectedObject in rezAll.Value)
                    {
                        allSelectedObjects.Add(selectedObject.ObjectId);
                    }

                    //jungtys

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {

                        // links1 gathers polyline ids and points1 gathers insert ids for one
                        // network group at a time; both are replaced before each following group.
                        ObjectIdCollection links1 = new ObjectIdCollection();

                        ObjectIdCollection points1 = new ObjectIdCollection();

                        // The grouped filter layout is "<AND", "<OR", the layer names, "OR>", the
                        // entity type and "AND>". Its length is 5 plus the number of layers, so 4
                        // layers give 9 slots.
                        fltr = new TypedValue[9];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3101"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3102"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3103"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3108"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);

                        // DxfCode.Start is the entity type code, so LWPOLYLINE keeps only
                        // lightweight polylines on the listed layers.
                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 7);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        // A failed or empty search leaves links1 empty and the group still runs;
                        // whatever GetPointsOnPolyline returns for empty input is added below.
                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }


                        // A single layer needs no OR block, so the filter shrinks to four slots:
                        // "<AND", the layer, the type and "AND>".
                        fltr = new TypedValue[4];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3156"), 1);

                        // INSERT restricts the match to block references on the layer.
                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        // The shared transaction and a tolerance of 0.001 drawing units are passed
                        // in; each returned id is merged into the running set.
                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }

                        //vandentiekis

                        links1 = new ObjectIdCollection();

                        // Fresh collections keep the previous group's polylines and inserts out of
                        // this group's matching.
                        points1 = new ObjectIdCollection();

                        // Two polyline layers give 5 + 2 = 7 slots.
                        fltr = new TypedValue[7];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3201"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3202"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }



                        // Four insert layers give 5 + 4 = 9 slots, the same layout as the first
                        // group's polyline filter.
                        fltr = new TypedValue[9];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3222"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3223"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3225"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3256"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }


                        //telefonas
                        links1 = new ObjectIdCollection();

                        points1 = new ObjectIdCollection();

                        // One polyline layer, so the four-slot filter without OR is used.
                        fltr = new TypedValue[4];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3301"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }

                        // The insert layers here are all listed in addLayers, so the on and off
                        // actions switch the same layers this group searches.
                        fltr = new TypedValue[9];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3322"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3323"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3325"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3356"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        // Inserts matched in this group are added to the same set as the previous
                        // groups; the set ignores repeats.
                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }


                        //kabeliu tv

                        links1 = new ObjectIdCollection();

                        points1 = new ObjectIdCollection();

                        fltr = new TypedValue[4];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3401"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }


                        fltr = new TypedValue[9];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3422"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3423"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3425"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3456"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }


                        //dujos

                        links1 = new ObjectIdCollection();

                        points1 = new ObjectIdCollection();

                        // Two polyline layers again give a seven-slot filter.
                        fltr = new TypedValue[7];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3501"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3506"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }



                        fltr = new TypedValue[9];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3522"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3523"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3525"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3556"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }


                        //B.tinklas

                        links1 = new ObjectIdCollection();

                        points1 = new ObjectIdCollection();

                        // This group searches two polyline layers and, below, only one insert
                        // layer, so its insert filter has no OR block.
                        fltr = new TypedValue[7];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3801"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3802"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }


                        // Four slots: one insert layer with no OR block.
                        fltr = new TypedValue[4];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3856"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }


                        //aliejus


                        links1 = new ObjectIdCollection();

                        points1 = new ObjectIdCollection();

                        // The last group pairs one polyline layer with two insert layers.
                        fltr = new TypedValue[4];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3901"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                links1.Add(selectedObject.ObjectId);
                            }
                        }

                        // Two insert layers give 5 + 2 = 7 slots.
                        fltr = new TypedValue[7];

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3922"), 2);

                        fltr.SetValue(new TypedValue((int)DxfCode.LayerName, "3956"), 3);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);

                        fltr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 5);

                        fltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);

                        sltFltrAll = new SelectionFilter(fltr);

                        rezAll = ed.SelectAll(sltFltrAll);

                        if (rezAll.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject selectedObject in rezAll.Value)
                            {
                                points1.Add(selectedObject.ObjectId);
                            }
                        }

                        foreach (ObjectId id in MyExtensions.GetPointsOnPolyline(points1, links1, 0.001, tr))
                        {
                            allSelectedObjects.Add(id);
                        }

                        // Commit ends the transaction that every GetPointsOnPolyline call above
                        // worked in, before the selection is handed to the editor.
                        tr.Commit();
                    }

                    // An empty set is not passed on, so the current pickfirst selection is left as
                    // it was.
                    if (allSelectedObjects.Count > 0)
                    {
                        ObjectId[] objIdsArr = new ObjectId[allSelectedObjects.Count];

                        // Starting at -1 and raising the index before each write fills slots 0 to
                        // Count - 1 in the set's enumeration order.
                        int i = -1;

                        foreach (ObjectId id in allSelectedObjects)
                        {
                            i += 1;
                            objIdsArr[i] = id;
                        }

                        // Setting the implied selection makes these objects the pickfirst
                        // selection that the next command can act on.
                        ed.SetImpliedSelection(objIdsArr);
                    }
                }
                // Written whenever the select action runs, whether or not any object was selected,
                // together with a warning that some selected objects may lie above ground.
                ed.WriteMessage("\nInžinerinių tinklų požeminiai erdviniai objektai parinkti. " +
                        "\nDĖMESIO, kai kurie parinkti objektai gali būti antžemyje!");
            }
        }

        /// <summary>
        /// Selects every entity on a layer named in the boundary code set and makes it the
        /// pickfirst selection. No keyword prompt, transaction or insert matching is involved.
        /// </summary>
        public void SelectBoundaryObjects()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;

            Database db = doc.Database;

            // The code set is read from the shared data set, the same way the underground action
            // reads its own.
            HashSet<string> CodeList = MyCommands.DataSet.TIO.BoundaryObjectsCodes;


            // Same OR layout as the underground filter: Count + 2 slots, with the names at indices
            // 1 to Count.
            TypedValue[] fltr = new TypedValue[CodeList.Count + 2];

            fltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);

            int cnt = 0;

            foreach (string code in CodeList)
            {
                cnt += 1;
                fltr.SetValue(new TypedValue((int)DxfCode.LayerName, code), cnt);
            }

            fltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), cnt + 1);

            SelectionFilter sltFltrAll = new SelectionFilter(fltr);

            // SelectAll searches the whole drawing without asking the user to pick objects.
            PromptSelectionResult rezAll = ed.SelectAll(sltFltrAll);

            // When nothing matches, the method ends with no selection change and no message.
            if (rezAll.Status == PromptStatus.OK)
            {
                // The array is sized from the selection set itself, so every selected object gets
                // exactly one slot.
                ObjectId[] allSelectedObjectIds = new ObjectId[rezAll.Value.Count];

                // cnt is reused as an array index and reset to -1, because it is raised before
                // each write.
                cnt = -1;

                foreach (SelectedObject selectedObject in rezAll.Value)
                {
                    cnt += 1;
                    allSelectedObjectIds[cnt] = selectedObject.ObjectId;
                }

                // The message is written only after the selection has been set, so it appears only
                // when something matched.
                ed.SetImpliedSelection(allSelectedObjectIds);
                ed.WriteMessage("\nParinkti plotus ribojantys linijiniai objektai.");
            }
        }
    }
}
