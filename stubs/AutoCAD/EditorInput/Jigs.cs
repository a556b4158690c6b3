// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): written for the SkaiTopas plug-in.
// A drag takes one script answer: Sampler acquires it, then Update (EntityJig) or WorldDraw (DrawJig) shows it.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1, NullResponseAccepted = 2, DontEchoCancelForCtrlC = 4, DontUpdateLastPoint = 8,
        NoDwgLimitsChecking = 16, NoZeroResponseAccepted = 32, NoNegativeResponseAccepted = 64, Accept3dCoordinates = 128,
        AcceptMouseUpAsPoint = 256, AnyBlankTerminatesInput = 512, InitialBlankTerminatesInput = 1024,
        AcceptOtherInputString = 2048, GovernedByUCSDetect = 4096, NoZDirectionOrtho = 8192, UseBasePointElevation = 16384
    }

    public abstract partial class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions(string message) : base(message) { }
        public UserInputControls UserInputControls { get; set; }
        internal bool Has(UserInputControls c) => (UserInputControls & c) != 0;
    }

    public abstract partial class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions() : base(null) { }
        public JigPromptPointOptions(string message) : base(message) { }
    }

    public partial class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions() : base(null) { }
        public JigPromptAngleOptions(string message) : base(message) { }
    }

    public partial class JigPromptDistanceOptions : JigPromptGeometryOptions
    {
        public JigPromptDistanceOptions() : base(null) { }
        public JigPromptDistanceOptions(string message) : base(message) { }
    }

    public sealed partial class JigPrompts
    {
        readonly Editor _ed;
        internal PromptResult Last;
        internal JigPrompts(Editor ed) { _ed = ed; }

        public PromptPointResult AcquirePoint(string message) => AcquirePoint(new JigPromptPointOptions(message));
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var r = _ed.AcquirePoint(options.Compose(null), options.Keywords, options.Has(UserInputControls.NullResponseAccepted),
                options.Has(UserInputControls.AcceptOtherInputString));
            Last = r;
            return r;
        }

        // A number (degrees for angles), or a point measured from the base point.
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options) => AcquireNumber(options, true);
        public PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options) => AcquireNumber(options, false);

        PromptDoubleResult AcquireNumber(JigPromptGeometryOptions o, bool angle)
        {
            double v = 0;
            PromptStatus st = Editor.Ask(o.Compose(null), o.Keywords, o.Has(UserInputControls.NullResponseAccepted),
                o.Has(UserInputControls.AcceptOtherInputString), s =>
                {
                    if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d))
                        v = angle ? d * Math.PI / 180 : d;
                    else if (o.UseBasePoint && _ed.TryPoint(s, out Point3d p))
                        v = angle ? Math.Atan2(p.Y - o.BasePoint.Y, p.X - o.BasePoint.X) : o.BasePoint.DistanceTo(p);
                    else return "Requires a number" + (o.UseBasePoint ? " or a point." : ".");
                    if (o.Has(UserInputControls.NoZeroResponseAccepted) && v == 0) return "Value must be nonzero.";
                    if (o.Has(UserInputControls.NoNegativeResponseAccepted) && v < 0) return "Value must be positive.";
                    return null;
                }, out string text);
            var r = st == PromptStatus.OK ? new PromptDoubleResult(st, null, v) : new PromptDoubleResult(st, st == PromptStatus.Keyword ? text : null);
            Last = r;
            return r;
        }
    }

    public abstract partial class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal abstract void Apply();
    }

    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        public Entity GetEntity() => Entity;
        protected abstract bool Update();
        internal override void Apply() => Update();
    }

    public abstract partial class DrawJig : Jig
    {
        protected abstract bool WorldDraw(WorldDraw draw);
        internal override void Apply() => WorldDraw(new Autodesk.AutoCAD.GraphicsInterface.WorldDraw());
    }

    public sealed partial class Editor
    {
        // One drag: a DrawJig is first drawn as it stands, then Sampler takes the next answer; a sampled
        // point is applied (Update/WorldDraw) and ends the drag with OK, a keyword, Enter or Esc end it as such.
        public PromptResult Drag(Jig jig)
        {
            if (jig is DrawJig) jig.Apply();
            var prompts = new JigPrompts(this);
            // Sampler runs once per Drag in this stub, on a single script answer; AutoCAD instead
            // calls Sampler again on each cursor move, applying each change as it goes, until the
            // user picks a point, enters a keyword or cancels.
            SamplerStatus s = jig.RunSampler(prompts);
            PromptResult r = prompts.Last;
            if (s == SamplerStatus.Cancel) return new PromptResult(PromptStatus.Cancel, null);
            if (r == null || r.Status == PromptStatus.OK)
            {
                if (s == SamplerStatus.OK) jig.Apply();
                return new PromptResult(PromptStatus.OK, r?.StringResult);
            }
            return new PromptResult(r.Status, r.StringResult);
        }
    }
}
