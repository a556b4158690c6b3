using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Jig in two steps: the block reference follows the cursor until its insertion point is
    /// picked, then it turns about that point towards a second point (or a typed angle).
    /// </summary>
    public class BlockMovingRotating : EntityJig
    {
        #region Variables

        private Point3d mPosition;
        private double mRotation;
        private int mCurJigFactorNumber = 1;

        #endregion Variables

        #region Constructor

        private BlockMovingRotating(BlockReference ent)
            : base(ent)
        {
            this.mPosition = ent.Position;
            this.mRotation = ent.Rotation;
        }

        #endregion

        #region Methods

        protected override bool Update()
        {
            BlockReference blkref = base.Entity as BlockReference;
            switch (mCurJigFactorNumber)
            {
                case 1:
                    blkref.Position = this.mPosition;
                    break;
                case 2:
                    // Rotation turns the block about its insertion point.
                    blkref.Rotation = this.mRotation;
                    break;
                default:
                    return false;
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (mCurJigFactorNumber == 1)
            {
                JigPromptPointOptions prOptions = new JigPromptPointOptions("\nĮterpimo taškas: ");
                prOptions.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted);

                PromptPointResult prPointResult = prompts.AcquirePoint(prOptions);

                // Enter is treated the same as Esc, as in BlockMovingJig.
                if (prPointResult.Status == PromptStatus.Cancel || prPointResult.Status == PromptStatus.None)
                {
                    return SamplerStatus.Cancel;
                }
                if (prPointResult.Value.Equals(this.mPosition))
                {
                    return SamplerStatus.NoChange;
                }

                this.mPosition = prPointResult.Value;
                return SamplerStatus.OK;
            }
            else
            {
                // The angle is measured from the insertion point to the second point.
                JigPromptAngleOptions prOptions = new JigPromptAngleOptions("\nPasukimo kampas: ");
                prOptions.BasePoint = this.mPosition;
                prOptions.UseBasePoint = true;
                prOptions.UserInputControls = UserInputControls.Accept3dCoordinates;

                PromptDoubleResult prAngleResult = prompts.AcquireAngle(prOptions);

                if (prAngleResult.Status == PromptStatus.Cancel || prAngleResult.Status == PromptStatus.None)
                {
                    return SamplerStatus.Cancel;
                }
                if (prAngleResult.Value == this.mRotation)
                {
                    return SamplerStatus.NoChange;
                }

                this.mRotation = prAngleResult.Value;
                return SamplerStatus.OK;
            }
        }

        /// <summary>
        /// Places and rotates the block reference with the jig.
        /// Return false if Esc pressed
        /// </summary>
        /// <param name="ent"></param>
        public static bool Jig(BlockReference ent)
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                BlockMovingRotating ent_jig = new BlockMovingRotating(ent);
                PromptResult prResult;
                // One drag per step: first the insertion point, then the rotation.
                do
                {
                    prResult = ed.Drag(ent_jig);
                    if (prResult.Status != PromptStatus.OK)
                    {
                        break;
                    }
                    ent_jig.mCurJigFactorNumber++;
                }
                while (ent_jig.mCurJigFactorNumber <= 2);

                // True only when both steps were accepted.
                return prResult.Status == PromptStatus.OK;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
