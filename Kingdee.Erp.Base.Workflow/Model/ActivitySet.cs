/*
 * Builds an activity set from its XML element. Each Activity child becomes an AtomicActivity,
 * Subflow or BlockActivity, chosen by its Implementation or Route element, and each Transition
 * child becomes a Transition. Both kinds are stored in Hashtables keyed by their Id. The set
 * passes itself to every activity and transition it builds and exposes the owning Process. Lookups
 * by id return null for an unknown id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Kingdee.Erp.Base.Workflow.Common;
using Kingdee.Erp.Base.Workflow.Model;
namespace Kingdee.Erp.Base.Workflow.Model
{
    public class ActivitySet
    {
        #region field
        private string _id;
        /// <summary>
        /// Keyed by Activity.Id. Hashtable.Add throws ArgumentException on a duplicate key, so two
        /// activities with the same Id abort construction.
        /// </summary>
        private Hashtable _activities;
        private Hashtable _transitions;

        private Process _parent;
        #endregion

        #region constructor
       
        internal ActivitySet( XmlElement element ,Process parent )
        {
            _parent = parent;

            _id = element.GetAttribute( "Id" );
            _activities = new Hashtable();

            XmlElement activities = (XmlElement)element.SelectSingleNode( "Activities" );
            if( activities != null )
            {
                XmlNodeList list = activities.SelectNodes( "Activity" );

                foreach( XmlElement xmlNode in list )
                {

                    Activity activity;

                    // The kind element is searched in a fixed order: Implementation, then Route,
                    // then the third name. The first one found decides the class, and if none is
                    // found an XpdlParseException is thrown.
                    XmlElement type = (XmlElement)xmlNode.SelectSingleNode( "Implementation" );
                    if( type == null )
                    {
                        type = (XmlElement)xmlNode.SelectSingleNode( "Route" );
                    }

                    if( type == null )
                    {
                        type = (XmlElement)xmlNode.SelectSingleNode( "EmptyNode " );
                    }

                    if( type == null )
                    {
                        throw new XpdlParseException( "Cannot find activity type element : " );
                    }

                    // The first child node of Implementation decides the class: No or Tool gives
                    // AtomicActivity, SubFlow gives Subflow, and any other name throws
                    // WfException. That first child must be an element, or the cast fails.
                    if( type.Name == "Implementation" )
                    {
                        XmlElement impl = (XmlElement)type.ChildNodes[0];

                        if( impl.Name=="No" )
                        {
                            activity=new AtomicActivity( xmlNode, this );

                        }
                        else if( impl.Name == "Tool" )
                        {
                            activity=new AtomicActivity( xmlNode, this );
                        }
                        else if( impl.Name == "SubFlow" )
                        {
                        activity=new Subflow( xmlNode,this );
                        }
                        else
                    {   
                        throw new WfException("not support.");
                    }

                    }
                    else if( type.Name== "Route" )
                {
                        // Route elements are built as AtomicActivity as well.
                        activity=new AtomicActivity( xmlNode,this );
                    }
                    else
                {
                        // Reached only when the element found by the third lookup is neither
                        // Implementation nor Route; it becomes a BlockActivity.
                        activity=new BlockActivity( xmlNode,this );
                    }

                    

                    _activities.Add( activity.Id, activity );
                }
            }

            // Transitions are keyed by Id in the same way, and a duplicate Id throws from
            // Hashtable.Add. When the Activities or Transitions element is missing, that table
            // stays empty rather than null.
            _transitions = new Hashtable();
            {
                XmlElement trans = (XmlElement)element.SelectSingleNode( "Transitions" );
                if( trans != null )
                {
                    XmlNodeList list = trans.SelectNodes( "Transition" );
                    foreach( XmlElement xmlNode in list )
                    {
                        Transition trn = new Transition( xmlNode, this );
                        _transitions.Add( trn.Id, trn );
                    }
                }
            }
        }
        #endregion

        #region property
        public string Id
        {
            get
            {
                return _id;
            }
        }

        public Process Process
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// A Hashtable's Values come back in no set order, not in document order.
        /// </summary>
        public System.Collections.ICollection Activities
        {
            get
            {
                return _activities.Values;
            }
        }

        public System.Collections.ICollection Transitions
        {
            get
            {
                return _transitions.Values;
            }
        }
        #endregion

        #region method
        /// <summary>
        /// Returns null when no activity has this id; the cast passes null through.
        /// </summary>
        public Activity GetActivity( string activityId )
        {
            return (Activity)_activities[activityId];
        }

        public Transition GetTransition( string transitionId )
        {
            return (Transition)_transitions[transitionId];
        }
        #endregion
    }
}
