// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): written for the SkaiTopas plug-in.
using System;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Runtime
{
    // The status-bar progress meter, shown on the command line: its label at Start, the steps reached at Stop.
    public partial class ProgressMeter : IDisposable
    {
        string _label;
        int _limit = 100, _done;
        bool _running;

        public void SetLimit(int max) { _limit = max; }
        public void Start() => Start("");
        public void Start(string displayString)
        {
            _label = displayString;
            _done = 0;
            _running = true;
            ScriptInput.WriteLine("\n" + displayString);
        }
        public void MeterProgress() { if (_done < _limit) _done++; }
        public void Stop()
        {
            if (!_running) return;
            _running = false;
            ScriptInput.WriteLine("\n" + _label + " " + _done + "/" + _limit);
        }
        public void Dispose() => Stop();
    }
}
