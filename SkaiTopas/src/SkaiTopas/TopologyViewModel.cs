namespace SkaiTopas
{
    /// <summary>
    /// Tree item of one topology: its name with the error count; children are its rules that
    /// found errors.
    /// </summary>
    public class TopologyViewModel : TreeViewItemViewModel
    {
        private readonly Topology _topology;

        public TopologyViewModel(Topology topology, TopologiesGroupViewModel parentGroup) : base(parentGroup, false)
        {
            _topology = topology;
            foreach (Rule rule in _topology.rules)
            {
                if (rule.ErrorCount > 0)
                {
                    Children.Add(new TopologyRuleViewModel(rule, this));
                }
            }
        }

        public string Header
        {
            get { return _topology.name + " (" + _topology.ErrorCount + ")"; }
        }
    }
}
