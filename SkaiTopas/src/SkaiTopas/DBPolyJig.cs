/*
 * Draws a polyline interactively, segment by segment, with line and arc modes, undo and close. The
 * polyline always carries one trailing vertex that follows the cursor. Sampler stores the cursor
 * point or records a keyword choice, and WorldDraw moves the trailing vertex onto the cursor and
 * sets the bulge of the segment leading to it. Each accepted point fixes that vertex by appending
 * a new trailing one. Jig creates the polyline in the current space inside a transaction, runs the
 * drag loop, reads the keyword flags after each drag, drops the trailing vertex and commits.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using System;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace SkaiTopas
{
    public class DBPolyJig : DrawJig
    {
        private Point3d _tempPoint;
        private bool _isArcSeg;
        private bool _isClosing;
        /// <summary>
        /// Static, so Jig reads it through IsUndoing; Sampler clears it at every sample and the
        /// UNDO keyword sets it.
        /// </summary>
        private static bool _isUndoing;

        private Plane _plane;
        private Matrix3d _ucs;
        private Polyline _pline;
        public static bool IsUndoing
        {
            get { return _isUndoing; }
        }

        public DBPolyJig(Matrix3d ucs, Plane plane, Polyline pline)
        {
            _ucs = ucs;
            _plane = plane;
            _pline = pline;
            // Adds the trailing vertex before the first drag, so the first sample sees one vertex
            // and asks for the start point.
            AddDummyVertex();
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions();
            options.UserInputControls = (UserInputControls.Accept3dCoordinates |
                                         UserInputControls.NoNegativeResponseAccepted |
                                         UserInputControls.NullResponseAccepted);

            _isUndoing = false;

            //initial message to user 
            if (_pline.NumberOfVertices == 1)
            {
                // One vertex means only the trailing vertex exists, so no keywords are offered
                // yet.
                options.Message = "\nPolilinijos pradžia: ";
            }
            else if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    options.Message = "\nNustatyk lanko pabaigą arba: ";
                    options.Keywords.Add("Line");
                    options.Keywords.Add("Undo");
                }
                else
                {
                    options.Message = "\nNustatyk kitą tašką arba: ";
                    options.Keywords.Add("Arc");
                    options.Keywords.Add("Undo");
                }

                // Close is offered only from four vertices, that is at least three fixed points
                // plus the trailing one.
                if (_pline.NumberOfVertices > 3)
                {
                    options.Keywords.Add("Close");
                }
            }

            else
            {
                return SamplerStatus.Cancel;
            }

            

           

            PromptPointResult pointResult = prompts.AcquirePoint(options);
            if (pointResult.Status == PromptStatus.Keyword)
            {
                if (pointResult.StringResult.ToUpper() == "ARC")
                    _isArcSeg = true;
                else if (pointResult.StringResult.ToUpper() == "LINE")
                    _isArcSeg = false;
                else if (pointResult.StringResult.ToUpper() == "UNDO")
                    _isUndoing = true;
                else if (pointResult.StringResult.ToUpper() == "CLOSE")
                    _isClosing = true;
                // A keyword only sets a flag and returns OK; the drag then ends with Keyword
                // status and Jig acts on the flag.
                return SamplerStatus.OK;
            }
            else if (pointResult.Status == PromptStatus.OK)
            {
                if (_tempPoint.Equals(pointResult.Value))
                    return SamplerStatus.NoChange;
                _tempPoint = pointResult.Value;
                return SamplerStatus.OK;
            }
            return SamplerStatus.Cancel;
        }

        protected override bool WorldDraw(WorldDraw wd)
        {
            if (_pline.NumberOfVertices > 1)
            {
                if (_isArcSeg)
                {
                    // Bulge is the tangent of a quarter of the arc's included angle, so 0.5 gives
                    // an arc of about 106 degrees for the first segment, which has no previous
                    // direction to follow.
                    double bulg = 0.5;

                    if (_pline.NumberOfVertices == 2)
                    {
                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulg);
                    }
                    else if (_pline.NumberOfVertices > 2)
                    {
                        Vector3d vec;
                        Point3d curLastVertex = _pline.GetPoint3dAt(_pline.NumberOfVertices - 2);
                        Point3d prevLastVertex = _pline.GetPoint3dAt(_pline.NumberOfVertices - 3);
                        // The new arc starts along the previous segment's direction at the last
                        // fixed vertex: the negated tangent of a previous arc, or the chord from
                        // the vertex before it.
                        if (_pline.GetBulgeAt(_pline.NumberOfVertices - 3) != 0)
                        {
                            vec =
                                _pline.GetArcSegmentAt(_pline.NumberOfVertices - 3).GetTangent(curLastVertex).Direction.
                                MultiplyBy(-1);
                        }
                        else
                        {
                            vec = new Vector3d(curLastVertex.X - prevLastVertex.X, curLastVertex.Y - prevLastVertex.Y,
                                               curLastVertex.Z - prevLastVertex.Z);
                        }

                        // Worked value: if ComputeAngle returns π/2, the bulge is tan(π/4) = 1, a
                        // half circle.
                        bulg = Math.Tan(Functions.ComputeAngle(curLastVertex, _tempPoint, vec, _ucs) * 0.5);
                        _pline.SetBulgeAt(_pline.NumberOfVertices - 2, bulg);
                    }
                }
                else //line.
                {
                    _pline.SetBulgeAt(_pline.NumberOfVertices - 2, 0);
                }

                // The trailing vertex moves to the cursor after its segment's bulge is set,
                // projected onto the UCS plane as 2D coordinates.
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            }
            else if (_pline.NumberOfVertices == 1)
            {
                _pline.SetPointAt(_pline.NumberOfVertices - 1, _tempPoint.Convert2d(_plane));
            }

            if (!wd.RegenAbort)
            {
                wd.Geometry.Draw(_pline);
            }

            return true;
        }

        public void AddDummyVertex()
        {
            _pline.AddVertexAt(_pline.NumberOfVertices, new Point2d(), 0.0, 0.0, 0.0);
        }

        /// <summary>
        /// Refuses to remove the only vertex and returns false; otherwise drops the last vertex, so
        /// after an undo the last fixed point becomes the trailing one and follows the cursor, and
        /// arc mode is restored from that segment's bulge, nonzero meaning arc.
        /// </summary>
        public bool RemoveLastVertex()
        {
            if (_pline.NumberOfVertices == 1)
            {
                return false;
            }

            if (_pline.NumberOfVertices > 0)
            {
                _pline.RemoveVertexAt(_pline.NumberOfVertices - 1);
            }

            if (_pline.NumberOfVertices >= 2)
            {
                double bulg = _pline.GetBulgeAt(_pline.NumberOfVertices - 2);
                _isArcSeg = bulg == 0 ? false : true;
            }
            return true;
        }

        public void Close()
        {
            _pline.Closed = true;
        }
            
        public static void Jig()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTableRecord curSpace =
                    trans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                //create plane for jig, which lays on current ucs
                Vector3d vec = Vector3d.ZAxis.TransformBy(ed.CurrentUserCoordinateSystem);
                // The plane passes through the origin with the UCS Z axis as normal, and cursor
                // points are projected onto it.
                Plane plane = new Plane(new Point3d(), vec);

                Polyline pline = new Polyline();
                pline.SetDatabaseDefaults();
                pline.Plinegen = true;
                pline.Normal = vec;
                // Added to the current space before the drag, so Commit keeps it and leaving
                // without Commit discards it with the transaction.
                curSpace.AppendEntity(pline);

                trans.AddNewlyCreatedDBObject(pline, true);
                DBPolyJig jig = new DBPolyJig(ed.CurrentUserCoordinateSystem, plane, pline);

                while (true)
                {
                    PromptStatus stat = ed.Drag(jig).Status;
                    if (stat == PromptStatus.Keyword)
                    {
                        // Close ends input at once; the trailing vertex is still removed after the
                        // loop.
                        if (jig._isClosing)
                        {
                            jig.Close();
                            break;
                        }

                        if (IsUndoing)
                        {
                            jig.RemoveLastVertex();
                        }

                        continue;
                    }

                    if (stat == PromptStatus.OK)
                    {
                        // An accepted point fixes the trailing vertex and appends a fresh one for
                        // the next segment.
                        jig.AddDummyVertex();
                        continue;
                    }
                    // Enter, a null response the options allow, finishes the polyline.
                    if (stat == PromptStatus.None)
                    {
                        break;
                    }
                    // Cancel or error returns without Commit, so the uncommitted transaction is
                    // disposed and the polyline is not kept.
                    return;
                }

                // Drops the trailing cursor vertex, which is not part of the finished polyline.
                jig.RemoveLastVertex();


                trans.Commit();
            }
        }
    }
}
