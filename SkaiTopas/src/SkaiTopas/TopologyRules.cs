/*
 * Loads a topology-check configuration from a UTF-8 JSON file, sorts the drawing's model-space
 * entities into its feature layers, runs each configured rule and exposes the results as tree-view
 * models. TopologiesGroup.CheckTopologies opens one transaction and does the work in order: it
 * classifies entities, builds the working-area paths from ring layers, and wires feature ID
 * collections into each Rule. Only then does it hand off down the chain Topologies, Topology and
 * Rule.CheckRule, which dispatches to extension methods by rule code and layer types. Error counts
 * flow back up the same chain and feed the header text. The view-model classes then wrap the
 * group, its topologies, rules and errors for display.
 */
using System;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Clipper2Lib;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Linq;
using Acadapp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Owns one deserialized Topologies configuration and drives a full check of the active drawing
    /// against it, keeping a header string that summarizes the error total.
    /// </summary>
    public class TopologiesGroup
    {
        /// <summary>
        /// Stays null when the settings file does not exist, and every method here dereferences it
        /// without a null test.
        /// </summary>
        private Topologies m_Topologies;

        #region Constructor;
        /// <summary>
        /// Constructor of Topologies
        /// </summary>
        public TopologiesGroup(string TopologiesSettingsFileName)
        {
            // A missing file leaves IsValid false and Header null. Callers should test IsValid
            // before calling CheckTopologies or building a view model, because both use the
            // configuration directly.
            if (File.Exists(TopologiesSettingsFileName) == true)
            {
                string jsonString = new StreamReader(TopologiesSettingsFileName, Encoding.UTF8).ReadToEnd();
                m_Topologies = JsonConvert.DeserializeObject<Topologies>(jsonString);
                // IsValid only records that the file existed. It is set even if deserialization
                // returned null.
                IsValid = true;
            }

            if (m_Topologies != null)
            {
                // Built at load time from whatever ErrorCount holds then. CheckTopologies rewrites
                // it after a run.
                Header = $"Topologijų klaidos ({m_Topologies.ErrorCount})";
            }
        }
        #endregion;

        #region Public properties;
        public bool IsValid { get; }
        public string Header { get; set; }
        public Topologies Topologies
        {
            get
            {
                return m_Topologies;
            }
        }
        #endregion;

        #region Public methods;
        /// <summary>
        /// Runs in one transaction on the active document. It fills each feature's ID collection
        /// from model space, builds the working area from polygon-ring layers and points each rule
        /// at its feature collections. After that it runs all topologies and sets Header. Passing
        /// false disables every "mbcbl" rule. Feature collections, the working-area list and error
        /// counts are appended to without clearing, so state carries over between calls on the same
        /// instance.
        /// </summary>
        public void CheckTopologies( bool checkWorkingAreaNotFilled = true)
        {
            // Always checks the document active at call time, not one bound when the settings were
            // loaded.
            Database db = Acadapp.DocumentManager.MdiActiveDocument.Database;
            IdPointsAnnotations IdPointsAnnotations = new IdPointsAnnotations();

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space is opened for write because the same record is passed down to the
                // rule checks.
                BlockTableRecord CurSpace = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    
                #region Make layers with ObjectIdCollection and fill them with entites IDs of drawn entites on daynamic drawing;
                // Stays -1 unless some entity lands on a ring layer. Then it holds the index of
                // the last feature that matched such an entity, and only that feature's collection
                // becomes the working area.
                int layerForPolygonRing = -1;

                foreach (ObjectId id in CurSpace)
                {
                    string curType = "";
                    // Maps the DXF class to the type words used in the configuration. INSERT
                    // becomes "point", LWPOLYLINE and MLINE become "lwpolyline", HATCH becomes
                    // "hatch", and anything else stays empty.
                    if (id.ObjectClass.DxfName == "INSERT") // Jei tai blokas
                    {
                        curType = "point";
                    }
                    else
                    {
                        if ((id.ObjectClass.DxfName == "LWPOLYLINE") | (id.ObjectClass.DxfName == "MLINE")) // Jei tai lauztine
                        { 
                            curType = "lwpolyline";
                        }
                        else
                        {
                            if (id.ObjectClass.DxfName == "HATCH") // Jei tai užtamsinimas
                            {
                                curType = "hatch";
                            }
                        }
                    }

                    // Entities of any other class are never opened and never reach a feature.
                    if(curType.Length > 0)
                    {
                        Entity curEnt = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                        string curLayer = curEnt.Layer;
                        ObjectId curID = curEnt.ObjectId;
                        
                        // The loop does not stop at the first match, so one entity can be added to
                        // several features.
                        for (int j = 0; j < m_Topologies.layers.Length; j++)
                        {
                            if (m_Topologies.layers[j].sourceLayers.Contains(curLayer))
                            {
                                // This branch is taken when the feature's type word equals the
                                // entity's class word, for example "point" for a block.
                                if (m_Topologies.layers[j].type == curType)
                                {
                                    if (m_Topologies.layers[j].filterString.Length == 0)
                                    {
                                        m_Topologies.layers[j].entitiesIDs.Add(curID);
                                    }
                                    else
                                    {
                                        // The filter is tested against the block's attribute
                                        // name/value pairs. The cast assumes the entity is a block
                                        // reference, which holds when curType is "point".
                                        Dictionary<string, string> nameValue = ((BlockReference)curEnt).GetAllAttribRefValues(acTrans);

                                        if (Functions.AttribRefValuesMeetsFilter(m_Topologies.layers[j].filterString, nameValue) == true)
                                        {
                                            m_Topologies.layers[j].entitiesIDs.Add(curID);
                                        }
                                    }
                                }
                                else
                                {
                                    // Otherwise the feature's objectTypes list decides whether
                                    // this class is accepted for a feature of a different type
                                    // word.
                                    if (m_Topologies.layers[j].objectTypes.Contains(curType))
                                    {
                                        if (m_Topologies.layers[j].type == "polygon")
                                        {
                                            if (curType == "lwpolyline")
                                            {
                                                // A polygon layer only takes closed polylines; an
                                                // open polyline or a multiline on a source layer is
                                                // dropped without any error entry.
                                                if (curEnt is Polyline polygonPl && polygonPl.Closed)
                                                {
                                                    m_Topologies.layers[j].entitiesIDs.Add(curID);
                                                }
                                            }
                                            else
                                            {
                                                if (m_Topologies.layers[j].filterString.Length == 0)
                                                {
                                                    m_Topologies.layers[j].entitiesIDs.Add(curID);
                                                }
                                                else
                                                {
                                                    // Non-polyline candidates for a polygon feature are
                                                    // filtered on XDATA values read through TIOentity,
                                                    // not on block attributes.
                                                    TIOentity tio = new TIOentity(curID, acTrans, ref IdPointsAnnotations, null, true);

                                                    if (Functions.AttribRefValuesMeetsFilter(m_Topologies.layers[j].filterString, tio.XDATAValueCollection) == true)
                                                    {
                                                        m_Topologies.layers[j].entitiesIDs.Add(curID);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Features other than "polygon" take every entity
                                            // whose class is listed in objectTypes, with no filter
                                            // and no closed test.
                                            m_Topologies.layers[j].entitiesIDs.Add(curID);
                                        }
                                    }                                    
                                }
                            }
                            else
                            {
                                // Ring layers are only looked at when the entity's layer is not a
                                // source layer of this feature.
                                if (m_Topologies.layers[j].polygonRingLayers.Contains(curLayer))
                                {
                                    if (m_Topologies.layers[j].objectTypes.Contains(curType))
                                    {
                                        // Set before the closed test, so an open polyline on a
                                        // ring layer still marks this feature as the ring source.
                                        layerForPolygonRing = j;

                                        // Only closed polylines make the ring; a multiline, hatch
                                        // or block here is dropped.
                                        if (curEnt is Polyline ringPl && ringPl.Closed)
                                        {
                                            m_Topologies.layers[j].entitiesIDs.Add(curID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Each polygon built from the ring feature's polylines becomes one Paths64 entry.
                if( layerForPolygonRing > -1 )
                {
                    foreach (PolylinesPolygon polPol in m_Topologies.layers[layerForPolygonRing].entitiesIDs.GetPolylinesPolygon(acTrans))
                    {
                        m_Topologies.WorkingArea_Paths64.Add(polPol.ToPaths64(acTrans));
                    }

                    // Counts all entries in the list, including any appended by an earlier call.
                    // Two separate rings give true.
                    if (m_Topologies.WorkingArea_Paths64.Count > 1)
                    {
                        m_Topologies.WorkingAreaIsMultiPart = true;
                    }
                    else
                    {
                        m_Topologies.WorkingAreaIsMultiPart = false;
                    }
                }
                #endregion;
                

                // Links each rule to feature collections by name. Layer 0 is always the managed
                // set. A two-layer rule uses layer 1 as the governing set. Rules with three or
                // more layers merge layers 1 onward into the rule's own governing collection.
                foreach (Topology topology in m_Topologies.topologies)
                {
                    foreach (Rule rule in topology.rules)
                    {
                        // Nothing here sets enabled back to true, and CheckRule only replaces
                        // null. A rule disabled this way stays disabled on this instance even if a
                        // later call passes true.
                        if ((rule.rule == "mbcbl") & (checkWorkingAreaNotFilled == false))
                        {
                            rule.enabled = false;
                        }
                        else
                        {
                            int ruleLayersCount = rule.layers.Length;

                            for (int j = 0; j < ruleLayersCount; j++)
                            {
                                // Assigned rather than appended, so the description is rebuilt on
                                // each call. For layers ["A","B"] it becomes „A“ ir „B“ → ; for
                                // three or more layers only „A“ → appears.
                                if (j == 0)
                                {
                                    rule.Description = "„" + rule.layers[j] + "“";

                                    for (int k = 0; k <= m_Topologies.layers.Length - 1; k++)
                                    {
                                        if (m_Topologies.layers[k].name == rule.layers[j])
                                        {
                                            // The rule holds the feature's own collection object,
                                            // not a copy. A name that matches no feature leaves
                                            // the empty collection made by the Rule constructor.
                                            rule.ManagedOG_IDs = m_Topologies.layers[k].entitiesIDs;
                                            rule.ManagedOG_type = m_Topologies.layers[k].type;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Only reached for j == 1 when the rule has exactly two
                                    // layers. With three or more layers, j == 1 falls through to
                                    // the merging branch as well.
                                    if ((j == 1) & ruleLayersCount <= 2)
                                    {
                                        rule.Description = rule.Description + " ir „" + rule.layers[j] + "“";

                                        for (int k = 0; k <= m_Topologies.layers.Length - 1; k++)
                                        {
                                            if (m_Topologies.layers[k].name == rule.layers[j])
                                            {
                                                rule.GoverningOG_IDs = m_Topologies.layers[k].entitiesIDs;
                                                rule.GoverningOG_type = m_Topologies.layers[k].type;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Declared inside this branch, so it restarts as false for
                                        // each j. GoverningOG_type ends up as the type of the last
                                        // governing layer that was found.
                                        bool typeSetAt1st = false;

                                        for (int k = 0; k <= m_Topologies.layers.Length - 1; k++)
                                        {
                                            if (m_Topologies.layers[k].name == rule.layers[j])
                                            {
                                                // Copies IDs into the rule's own governing
                                                // collection. Unlike the two-layer case, the feature
                                                // collection is not shared.
                                                rule.GoverningOG_IDs.AddObjectIdCollection(m_Topologies.layers[k].entitiesIDs);

                                                if (typeSetAt1st == false)
                                                {
                                                    rule.GoverningOG_type = m_Topologies.layers[k].type;
                                                    typeSetAt1st = true;
                                                }

                                                break;
                                            }
                                        } 
                                    }
                                }
                            }

                            // CheckRule appends the rule's display name and error count after this
                            // arrow.
                            rule.Description = rule.Description + " → ";
                        }                        
                    }
                }

                // Must come after the wiring above, because each rule reads the collections and
                // types assigned there.
                m_Topologies.CheckTopologies(acTrans, CurSpace); // Čia pati topologijų patikra
                

                // ErrorCount is cumulative over every run of this instance, so the header shows
                // the running total.
                if (m_Topologies.ErrorCount > 0)
                {
                    Header = "Topologijų klaidos (" + m_Topologies.ErrorCount + ")";
                }
                else
                {
                    Header = "Topologijų klaidų nėra";
                }

                // Without the commit, disposing the transaction would roll back any changes the
                // rule checks made in model space.
                acTrans.Commit();
            }
        }
        #endregion;
    }

    /// <summary>
    /// Deserialization target for the settings file. The lower-case property names match the JSON
    /// keys.
    /// </summary>
    public class Topologies
    {
        #region Constructor;
        public Topologies()
        {
            WorkingArea_Paths64 = new List<Paths64>();
            WorkingAreaIsMultiPart = false;
            ErrorCount = 0;
        }
        #endregion;

        #region Properties;
        /// <summary>
        /// Feature definitions that CheckTopologies fills with entity IDs and looks up by name.
        /// </summary>
        public Feature[] layers { get; set; }
        public Topology[] topologies { get; set; }
        /// <summary>
        /// Only increased, never reset, so repeated checks add to it.
        /// </summary>
        public int ErrorCount { get; private set; }
        /// <summary>
        /// One Paths64 per polygon built from the ring layer. Rules with working-area checks
        /// receive the whole list.
        /// </summary>
        public List<Paths64> WorkingArea_Paths64 { get; set; }
        public bool WorkingAreaIsMultiPart { get; set; }
        #endregion;

        #region Methods;
        /// <summary>
        /// Runs every topology in order with a progress meter of one step per topology. It passes
        /// the shared working area to each and sums their error counts.
        /// </summary>
        public void CheckTopologies( Transaction acTrans, BlockTableRecord CurSpace )
        {
            using (ProgressMeter acProgMtr = new ProgressMeter())
            {
                acProgMtr.SetLimit(topologies.Length);
                acProgMtr.Start("Atliekama topologijos patikra:");
                                
                foreach (Topology topology in topologies)
                {
                    topology.CheckTopology(acTrans, CurSpace, WorkingArea_Paths64, WorkingAreaIsMultiPart);
                    acProgMtr.MeterProgress();   
                    ErrorCount += topology.ErrorCount;
                }

                acProgMtr.Stop();
            }                
        }

        
        #endregion;
    }

    /// <summary>
    /// A named layer in the configuration: which drawing layers feed it, which entity classes it
    /// accepts, an optional filter, and the IDs collected for it.
    /// </summary>
    public class Feature
    {
        #region Constructor;
        /// <summary>
        /// Empty defaults let Contains and Length calls work when the JSON omits these keys.
        /// </summary>
        public Feature()
        {
            entitiesIDs = new ObjectIdCollection();
            sourceLayers = new string[0];
            polygonRingLayers = new string[0];
            objectTypes = new string[0];
            filterString = "";
        }
        #endregion;

        #region Properties;
        public string name { get; set; }
        public string[] sourceLayers { get; set; }
        public string type { get; set; }
        public string[] polygonRingLayers { get; set; }
        public string[] objectTypes { get; set; }
        public string filterString { get; set; }
        /// <summary>
        /// Filled by TopologiesGroup.CheckTopologies and handed by reference to the rules that name
        /// this feature.
        /// </summary>
        public ObjectIdCollection entitiesIDs { get; set; }
        #endregion;
    }

    /// <summary>
    /// A named group of rules that share one tolerance value.
    /// </summary>
    public class Topology
    {
        #region Constructor;
        public Topology()
        {
            ErrorCount = 0;
        }
        #endregion;

        #region Public properties;
        public string name { get; set; }
        /// <summary>
        /// Passed unchanged to every rule in this topology.
        /// </summary>
        public double tolerance { get; set; }
        public Rule[] rules { get; set; }
        public int ErrorCount { get; private set; }
        #endregion;

        #region Methods;
        /// <summary>
        /// Runs the rules in order and adds up their errors. An exception in one rule shows a
        /// message box and skips the rest of this topology, while later topologies still run.
        /// </summary>
        public void CheckTopology( Transaction acTrans, BlockTableRecord CurSpace, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart )
        {
            string errorCheckMessage = "";

            try
            {
                foreach (Rule rule in rules)
                {
                    // Tracks the current rule so the message box can name the rule that threw.
                    errorCheckMessage = rule.Description + ", " + rule.rule;
                    rule.CheckRule(acTrans, CurSpace, WorkingArea_Paths64, WorkingAreaIsMultiPart, tolerance);
                    ErrorCount += rule.ErrorCount;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ", " + errorCheckMessage);
            }
       }
        #endregion;
    }

    /// <summary>
    /// One configured rule: a rule code, the layer names it applies to, the ID collections linked
    /// from those layers, and the errors found on the last run.
    /// </summary>
    public class Rule
    {
        #region Constructor;
        public Rule()
        {
            ErrorCount = 0;
            ManagedOG_IDs = new ObjectIdCollection();
            GoverningOG_IDs = new ObjectIdCollection();
            ManagedOG_type = "";
            GoverningOG_type = "";
            ErrorList = new HashSet<TopologyRuleError>();
        }
        #endregion;

        #region Public properties;
        /// <summary>
        /// Names of features. Index 0 is the managed layer and the rest are governing layers.
        /// </summary>
        public string[] layers { get; set; }
        public string rule { get; set; }
        /// <summary>
        /// Nullable so that a rule with no "enabled" key in the JSON counts as enabled.
        /// </summary>
        public bool? enabled { get; set; }
        public int ErrorCount { get; private set; }
        public ObjectIdCollection ManagedOG_IDs { get; set; }
        public ObjectIdCollection GoverningOG_IDs { get; set; }
        public string ManagedOG_type { get; set; }
        public string GoverningOG_type { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Replaced wholesale by each rule check. It starts empty, so a rule that matches no case
        /// reports zero errors.
        /// </summary>
        public HashSet<TopologyRuleError> ErrorList { get; private set; }
        #endregion;

        #region Methods;
        /// <summary>
        /// Picks a check from the rule code plus the managed and governing type words, stores the
        /// returned error set and appends the check's display name and count to Description.
        /// Combinations not handled below leave ErrorList as it was.
        /// </summary>
        public void CheckRule(Transaction acTrans, BlockTableRecord CurSpace, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, double tol)
        {
            // Turns a missing "enabled" setting into true. An explicit false is left alone.
            if (this.enabled is null)
            {
                this.enabled = true;
            }

            if (this.enabled == true)
            {
                switch (this.rule)
                {
                    case "mbdw":
                        // Each case drops the first eight characters of the constant layer name
                        // and appends the rest to the description.
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PointCannotBeOnLine].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PointCannotBeOnPolyline(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    case "mnhp":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesMustBeJoined].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylinesMustBeJoined(tol, acTrans, CurSpace);
                        break;

                    case "mnhd":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesCannotHaveFreeEnds].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylinesCannotHaveFreeEnds(tol, acTrans, CurSpace);
                        break;

                    case "mnsi":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylineCannotSelfIntersect].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylineCannotSelfIntersect(tol, acTrans, CurSpace);
                        break;

                    // The "mbi" code covers several checks, chosen first by the managed type and
                    // then by the governing type.
                    case "mbi":
                        switch (this.ManagedOG_type)
                        {
                            case "point":
                                if (this.GoverningOG_type == "point")
                                {
                                    this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeOnPoint].Name.Substring(8);
                                    ErrorList = this.ManagedOG_IDs.Topology_PointMustBeOnPoint(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                }

                                if (this.GoverningOG_type == "line")
                                {
                                    this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeOnLine].Name.Substring(8);
                                    ErrorList = this.ManagedOG_IDs.Topology_PointMustBeOnPolyline(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                }

                                if (this.GoverningOG_type == "polygon")
                                {
                                    // A rule that names the layer "Darbo teritorija" is checked
                                    // against the working-area paths instead of the governing IDs.
                                    if (this.layers.Contains("Darbo teritorija"))
                                    {
                                        this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeInWorkingSpace].Name.Substring(8);
                                        ErrorList = this.ManagedOG_IDs.Topology_PointMustBeInWorkingSpace(tol, WorkingArea_Paths64, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                    }
                                    else
                                    {
                                        bool layersContainsWorksLayer = false;

                                        // Any layer name containing "kortelės" selects the
                                        // boundary check. Otherwise points are tested against
                                        // hatches.
                                        foreach (string layer in this.layers)
                                        {
                                            if (layer.Contains("kortelės"))
                                            {
                                                layersContainsWorksLayer = true;
                                                break;
                                            }
                                        }

                                        if ( layersContainsWorksLayer )
                                        {
                                            this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeInBoundary].Name.Substring(8);
                                            ErrorList = this.ManagedOG_IDs.Topology_PointMustBeInBoundary( this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                        }
                                        else
                                        {
                                            this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeOnHatch].Name.Substring(8);
                                            ErrorList = this.ManagedOG_IDs.Topology_PointMustBeOnHatch(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                        }                                        
                                    }
                                }
                                break;

                            // The two ifs are exclusive on GoverningOG_type, so at most one check
                            // runs.
                            case "line":
                                if (this.GoverningOG_type == "line")
                                {
                                    this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesMustOverlap].Name.Substring(8);
                                    ErrorList = this.ManagedOG_IDs.Topology_PolyLinesMustOverlap(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (this.GoverningOG_type == "polygon")
                                {
                                    if (this.layers.Contains("Darbo teritorija"))
                                    {
                                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylineMustBeInWorkingSpace].Name.Substring(8);
                                        ErrorList = this.ManagedOG_IDs.Topology_PolylineMustBeInWorkingSpace(tol, WorkingArea_Paths64, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                    }
                                    else
                                    {
                                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylineMustBeOnHatch].Name.Substring(8);
                                        ErrorList = this.ManagedOG_IDs.Topology_PolylineMustBeOnHatch( this.GoverningOG_IDs, tol, acTrans, CurSpace);
                                    }
                                    
                                }
                                break;

                            // A polygon checked against a polygon always uses the working-area
                            // paths. The governing IDs are not passed in.
                            case "polygon":
                                if (this.GoverningOG_type == "polygon")
                                {
                                    this.Description += Constants.TopolgiesLayers[TopologyRules.HatchMustBeInWorkingSpace].Name.Substring(8);
                                    ErrorList = this.ManagedOG_IDs.Topology_HatchesMustBeInWorkingSpace(tol, WorkingArea_Paths64, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }

                                break;
                        }
                        
                        break;

                    // "mno" and "mni" check only within the managed set and choose the check by
                    // its type word.
                    case "mno":
                        if (this.ManagedOG_type == "line")
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesMustNoOverlap].Name.Substring(8);
                            ErrorList = this.ManagedOG_IDs.Topology_PolyLinesMustNoOverlap(tol, acTrans, CurSpace);
                        }

                        if (this.ManagedOG_type == "polygon")
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.HatchesMustNoOverlap].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_HathesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        break;

                    case "mni":
                        if (this.ManagedOG_type == "line")
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesMustNoIntersect].Name.Substring(8);
                            ErrorList = this.ManagedOG_IDs.Topology_PolylinesMustNoIntersect(tol, acTrans, CurSpace);
                        }

                        if (this.ManagedOG_type == "point")
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.PointMustBeSingle].Name.Substring(8);
                            ErrorList = this.ManagedOG_IDs.Topology_PointMustBeSingle(tol, acTrans, CurSpace);
                        }
                        break;

                    case "mcp":

                        this.Description += Constants.TopolgiesLayers[TopologyRules.BoundaryMustHaveAtLeastOnePointInside].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_BoundaryMustHaveAtLeast1Point(this.GoverningOG_IDs, tol, acTrans, CurSpace);

                        break;

                    case "mbsbsl":

                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylineMustSplitSameLayerHatch].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylineMustSplitSameLayerHatch(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                        
                        break;

                    case "mbcbbol":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylinesMustBeHatchBoundary].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylinesMustBeHatchBoundary(this.GoverningOG_IDs, tol, acTrans, CurSpace);

                        break;

                    case "mniotiw":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.PolylineMustBreakAtPoint].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_PolylineMustBreakAtPoint(this.GoverningOG_IDs, tol, acTrans, CurSpace);

                        break;

                    case "bmbcbl":

                        this.Description += Constants.TopolgiesLayers[TopologyRules.HathesMustHaveBoundaryPolylines].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_HathesMustHaveBoundaryPolylines(this.GoverningOG_IDs, tol, acTrans, CurSpace);
                        
                        break;

                    case "pg":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.HathesMustBeGeometricallyCorrect].Name.Substring(8); 
                        ErrorList = this.ManagedOG_IDs.Topology_HathesMustBeGeometricallyCorrect(tol, acTrans, CurSpace);

                        break;

                    // Only reached when the group left this rule enabled. It uses both the
                    // governing IDs and the working area.
                    case "mbcbl":
                        this.Description += Constants.TopolgiesLayers[TopologyRules.WorkingAreaMustBeFilled].Name.Substring(8);
                        ErrorList = this.ManagedOG_IDs.Topology_WorkingAreaNotFilled(this.GoverningOG_IDs, tol, WorkingArea_Paths64, WorkingAreaIsMultiPart, acTrans, CurSpace);

                        break;

                    // The same literal layer name as above separates the working-area single-loop
                    // check from the hatch one.
                    case "mbsp":
                        if (this.layers.Contains("Darbo teritorija"))
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.WorkingSpaceMustBeSingleLoop].Name.Substring(8); 
                            ErrorList = this.ManagedOG_IDs.Topology_WorkinSpaceMustBeSingleLoop(WorkingArea_Paths64, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        }
                        else
                        {
                            this.Description += Constants.TopolgiesLayers[TopologyRules.HathesMustBeSingleLoop].Name.Substring(8);
                            ErrorList = this.ManagedOG_IDs.Topology_HathesMustBeSingleLoop(acTrans, CurSpace);
                        }
                        break;

                    // An unknown code leaves ErrorList and Description unchanged apart from the
                    // count suffix.
                    default:
                        break;
                }

                // Set after the switch, so a rule whose check ran in an earlier call but matches
                // no case now reports that earlier list's size.
                this.ErrorCount = this.ErrorList.Count;

                // Example: „A“ ir „B“ → followed by the check name and " (3)" when three errors
                // were returned.
                this.Description += " (" + this.ErrorCount + ")";
            }
        }
        #endregion;
    }

    /// <summary>
    /// Pairs an entity's ID with its outline as a Clipper2 integer path.
    /// </summary>
    public struct TopologyPolyline2d
    {
        public Clipper2Lib.Path64 Path64 { get; }
        public ObjectId ObjectId { get; }

        public TopologyPolyline2d(ObjectId PolylineId, Transaction acTrans)
        {
            // Multilines go through their own conversion overload, which takes no multiplier.
            if (PolylineId.ObjectClass.DxfName == "MLINE")
            {
                Mline mLine = (Mline)acTrans.GetObject(PolylineId, OpenMode.ForRead);
                Path64 = MyExtensions.ToPath64(mLine);
            }
            else
            {
                // Any other ID is cast to Polyline, so it must refer to a lightweight polyline.
                Polyline pLine = (Polyline)acTrans.GetObject(PolylineId, OpenMode.ForRead);
                Path64 = MyExtensions.ToPath64(pLine, Constants.DefaulDoubleToLongMultiplier);
            }
            
            ObjectId = PolylineId;
        }
    }

    /// <summary>
    /// One reported problem: the entities involved and the marker entities tied to it. Both
    /// collections are created empty, and the check that builds the error fills them.
    /// </summary>
    public class TopologyRuleError
    {
        public ObjectIdCollection BadObjects { get; }
        public ObjectIdCollection ErrorMarker { get; }

        public TopologyRuleError()
        {
            BadObjects = new ObjectIdCollection();
            ErrorMarker = new ObjectIdCollection();
        }
    }

    /// <summary>
    /// Root tree node for one settings file. It shows only topologies that have errors and is green
    /// when the total is zero.
    /// </summary>
    public class TopologiesGroupViewModel : TreeViewItemViewModel
    {
        private readonly TopologiesGroup _topologiesGroup;

        /// <summary>
        /// A null parent makes this a top-level item.
        /// </summary>
        public TopologiesGroupViewModel(TopologiesGroup topologiesGroup) : base(null, false)
        {
            _topologiesGroup = topologiesGroup;
            
            foreach (Topology topology in _topologiesGroup.Topologies.topologies)
            {
                // Topologies with no errors get no child node.
                if (topology.ErrorCount > 0)
                {
                    Children.Add(new TopologyViewModel(topology, this));
                }
            }

            // Reads the cumulative total, so a check must have run before this model is built.
            if(_topologiesGroup.Topologies.ErrorCount == 0)
            {
                BackgroundColor = Brushes.LightGreen;
            }
            else
            {
                BackgroundColor = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Reads the group's header each time, so it reflects the latest CheckTopologies run.
        /// </summary>
        public string Header
        {
            get { return _topologiesGroup.Header; }
        }
    }

    /// <summary>
    /// Holds the tree roots, one view model per topology group.
    /// </summary>
    public class TopologiesMainViewModel
    {
        private readonly ReadOnlyCollection<TopologiesGroupViewModel> _topologiesGroups;

        public TopologiesMainViewModel(TopologiesGroup[] topologiesGroups)
        {
            // All group view models are built once, here, from the groups' current results.
            _topologiesGroups = new ReadOnlyCollection<TopologiesGroupViewModel>(
                topologiesGroups.Select(tg => new TopologiesGroupViewModel(tg)).ToList()    
            );
        }

        public ReadOnlyCollection<TopologiesGroupViewModel> TopologiesGroups
        {
            get { return _topologiesGroups; }
        }
    }

    /// <summary>
    /// Tree node for one rule. It makes a child for each error and gathers every bad object into
    /// one collection for context-menu actions.
    /// </summary>
    public class TopologyRuleViewModel : TreeViewItemViewModel
    {
        private readonly Rule _rule;
        /// <summary>
        /// Filled only by the constructor from the rule's ErrorList at that time.
        /// </summary>
        private ObjectIdCollection _managedBadObjects = new ObjectIdCollection();

        public TopologyRuleViewModel(Rule rule, TopologyViewModel parentTopology) : base(parentTopology, false)
        {
            _rule = rule;

            int ruleErrorNum = 0;

            // Numbers errors from 1 in the order the hash set enumerates them.
            foreach (TopologyRuleError topologyRuleError in _rule.ErrorList)
            {
                ruleErrorNum ++;

                TopologyRuleErrorViewModel topologyRuleErrorViewModel = new TopologyRuleErrorViewModel(topologyRuleError, this);
                topologyRuleErrorViewModel.ErrorDescription = "Galima klaida Nr. " + ruleErrorNum;
                Children.Add(topologyRuleErrorViewModel);

                // Bad objects from all errors are merged into one collection.
                foreach (ObjectId badObjID in topologyRuleError.BadObjects)
                {
                    _managedBadObjects.Add(badObjID);
                }
            }

            ToolTipMessage = "Kontekstiniam meniu spustelk dešinįjį pelės klavišą.";
        }       

        public string Description
        {
            get { return _rule.Description; }
        }

        public ObjectIdCollection ManagedBadObjects
        {
            get { return _managedBadObjects; }
        }
    }
    
    /// <summary>
    /// Leaf node wrapping one TopologyRuleError so the tree can reach its markers and bad objects.
    /// </summary>
    public class TopologyRuleErrorViewModel : TreeViewItemViewModel
    {
        public TopologyRuleErrorViewModel(TopologyRuleError ruleError, TopologyRuleViewModel parentTopologyRule) : base(parentTopologyRule, false)
        {
            RuleError = ruleError;
            ToolTipMessage = "Spustelk kairįjį pelės klavišą žymekliui arba dešinįjį objektams priartinti.";
        }

        /// <summary>
        /// Set by the parent rule view model right after construction. It stays null if the parent
        /// does not set it.
        /// </summary>
        public string ErrorDescription { get; set; }

        public TopologyRuleError RuleError{ get; }
    }
    

}
