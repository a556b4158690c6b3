/*
 * Lets the user drag a block reference so it follows the cursor and lands on the picked point. The
 * static Jig method builds the jig and runs Editor.Drag. During the drag, Sampler reads each
 * cursor point into mPosition, and Update copies it onto the block's Position. The field
 * mCurJigFactorNumber selects the stage, and only stage 1 does any work.
 */
using Teigha.Geometry;
using Teigha.DatabaseServices;
using System;
using Bricscad.EditorInput;
using Bricscad.ApplicationServices;

namespace EvleTec
{
    public class BlockMovingJig : EntityJig
    {
        /// <summary>
        /// Stage counter advanced by Jig's loop; any value other than 1 makes Sampler return OK
        /// without prompting and Update return false.
        /// </summary>
        public int mCurJigFactorNumber = 1;
        /// <summary>
        /// Starts at the origin, so a first sample exactly at the origin reports NoChange.
        /// </summary>
        private Point3d mPosition;

        private string mPrompt;
        public BlockMovingJig(Entity ent, string prompt) : 
            base(ent)
        {
            this.mPrompt = prompt;
        }
        protected override bool Update()
        {
            if (mCurJigFactorNumber == 1)
            {
                (this.Entity as BlockReference).Position = mPosition;
            }
            else
            {
                return false;
            }
            return true;
        }
        protected override Bricscad.EditorInput.SamplerStatus Sampler(Bricscad.EditorInput.JigPrompts prompts)
        {
            if (mCurJigFactorNumber == 1)
            {
                var jigOpts = new JigPromptPointOptions(this.mPrompt);
                // Accepting a null response lets Enter end the prompt with status None, which the
                // next check treats like cancel.
                jigOpts.UserInputControls = UserInputControls.NullResponseAccepted;
                var promptResult = prompts.AcquirePoint(jigOpts);
                if (promptResult.Status == Bricscad.EditorInput.PromptStatus.Cancel || promptResult.Status == Bricscad.EditorInput.PromptStatus.None)
                {
                    return Bricscad.EditorInput.SamplerStatus.Cancel;
                }
                else if (promptResult.Value.Equals(this.mPosition))
                {
                    // An unchanged point tells the editor not to redraw the block.
                    return Bricscad.EditorInput.SamplerStatus.NoChange;
                }
                else
                {
                    this.mPosition = promptResult.Value;
                    return Bricscad.EditorInput.SamplerStatus.OK;
                }
            }
            else
            {
                return Bricscad.EditorInput.SamplerStatus.OK;
            }
        }

        /// <summary>
        /// ブロックに対して移動調整可能なjigをかける。
        /// </summary>
        public static bool Jig(BlockReference ent, string prompt)
        {
            try
            {
                Bricscad.EditorInput.Editor ed = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                BlockMovingJig jigObj = new BlockMovingJig(ent, prompt);
                PromptResult dRes;
                // The loop runs a single drag: afterwards the counter becomes 2 and the condition
                // fails, while Cancel, Error or Keyword leave early.
                do
                {
                    dRes = ed.Drag(jigObj);
                    if (dRes.Status == PromptStatus.Cancel
                       || dRes.Status == PromptStatus.Error
                       || dRes.Status == PromptStatus.Keyword
                       )
                    {
                        break;
                    }
                }
                while (++jigObj.mCurJigFactorNumber <= 1);
                return dRes.Status == Bricscad.EditorInput.PromptStatus.OK;
            }
            catch
            {
                // Any exception, such as having no active document, is reported as false.
                return false;
            }
        }
    }
}
