/*
 * Drags a block reference to a picked insertion point and, while it moves, writes the point's
 * coordinates into its attributes tagged X and Y. The constructor reads the attribute positions
 * from the block definition once. Sampler takes the cursor point. Update then moves the block,
 * rewrites the X and Y texts and re-places each attribute from those stored positions through the
 * block transform. Run drives a single drag, and the caller's transaction must stay open
 * throughout because attribute references are opened through it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace SkaiTopas
{


    // Define your jig class which inherits from EntityJig
    public class BlockXYMovingJig : EntityJig
    {

        /// <summary>
        /// Attribute positions keyed by tag, in block definition coordinates; a duplicate tag in
        /// the definition makes Add throw.
        /// </summary>
        private Dictionary<string, Point3d> _attPos;
        private Transaction _tr;
        private Point3d mPosition;
        private string nDecimal = "2";

        /// <summary>
        /// Drag stage counter: only stage 1 samples and updates, and Run moves it past 1 after one
        /// drag.
        /// </summary>
        private int mCurJigFactorNumber = 1;

        public BlockXYMovingJig(Transaction tr, BlockReference br) : base(br)
        {
            _attPos = new Dictionary<string, Point3d>();
            _tr = tr;

            BlockTableRecord blockDef = (BlockTableRecord)_tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
            if (blockDef.HasAttributeDefinitions)
            {
                // Iterate through each attribute and add in a dictionary item
                foreach (ObjectId id in blockDef)
                {
                    AttributeDefinition ad = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                    if (ad != null)
                    {
                        _attPos.Add(ad.Tag, ad.Position);
                    }
                }
            }

            // Example: Luprec 3 gives the format "F3", so 12.3456 is written as "12.346".
            nDecimal = br.Database.Luprec.ToString();

        }

        // Override Update method to modify the block reference in real-time
        protected override bool Update()

        {
            if (mCurJigFactorNumber == 1)
            {
                BlockReference br = Entity as BlockReference;
                br.Position = mPosition;
                if (br.AttributeCollection.Count != 0)
                {
                    foreach (ObjectId arId in br.AttributeCollection)
                    {
                        AttributeReference ar = _tr.GetObject(arId, OpenMode.ForRead) as AttributeReference;
                        if (ar != null)
                        {
                            // References are opened read-only, so they must be upgraded before
                            // their text or position is written, unless an earlier sample already did.
                            if (!ar.IsWriteEnabled)
                                ar.UpgradeOpen();

                            // The X tag receives the point's Y and the Y tag its X, formatted with
                            // the invariant culture so the decimal separator is always a dot.
                            if (ar.Tag == "X")
                            {
                                ar.TextString = mPosition.Y.ToString("F" + nDecimal, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            if(ar.Tag == "Y")
                            {
                                ar.TextString = mPosition.X.ToString("F" + nDecimal, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            // Each reference tag must be a key in _attPos or the lookup throws;
                            // the definition position is mapped through the block transform so the
                            // attribute keeps its place relative to the moved block.
                            ar.Position = _attPos[ar.Tag].TransformBy(br.BlockTransform);

                        }
                    }
                }


            }

            else
            {
                // do nothing
                return false;
            }
        
            return true;
        }



        // Override Sampler method to specify how the jig progresses
        protected override SamplerStatus Sampler(JigPrompts prompts)

        {

            if (mCurJigFactorNumber == 1)
            {
                JigPromptPointOptions jigOpts = new JigPromptPointOptions("\nĮterpimo taškas: ");

                PromptPointResult pr = prompts.AcquirePoint(jigOpts);                
                if (pr.Status == PromptStatus.Cancel)
                    return SamplerStatus.Cancel;

                // Returning NoChange for an unmoved cursor skips a redundant Update.
                if (pr.Value.Equals(mPosition))
                    return SamplerStatus.NoChange;
              
                mPosition = pr.Value;
                return SamplerStatus.OK;
            }

            else
            {
                return SamplerStatus.OK;
            }

           

       


        }

        public bool Run()
        {
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                PromptResult dragResult;
                do
                {
                    // The loop body runs once, because after the first drag the counter becomes 2
                    // and the condition fails; cancel, error or keyword statuses leave at once.
                    dragResult = ed.Drag(this);
                    if (dragResult.Status == PromptStatus.Cancel ||
                        dragResult.Status == PromptStatus.Error ||
                        dragResult.Status == PromptStatus.Keyword) break;
                }
                while (++mCurJigFactorNumber <= 1);

                // Only an accepted point returns true, and any exception during the drag is caught
                // and reported as false.
                if (dragResult.Status != PromptStatus.OK)
                {
                    return false;
                }


                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
