/*
 * Simple data holder for a default roof entry: an ID and a Name, plus IconVisibility, which is
 * derived from the ID rather than stored.
 */
using System.Windows;
using System.Runtime.Serialization;    //To use optional DataMember property
using System.Web.Script.Serialization;
using Belnedex.Brarerex.AcLoad7.Presentation;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    public class DefaultRoofDc
    {
        #region BsonElement
        #region ID
        [DataMember]
        public int ID { get; set; }
        #endregion

        #region IconVisibility
        [ScriptIgnore]
        [IgnoreDataMember]
        [DataMember]
        public Visibility IconVisibility
        {
            get
            {
                // Any non-zero ID shows the icon; 0 hides it but keeps its layout space (Hidden,
                // not Collapsed). The empty setter discards whatever is assigned.
                return this.ID != 0 ? Visibility.Visible : Visibility.Hidden;
            }
            set
            {
            }
        }
        #endregion

        #region Name
        [DataMember]
        public string Name { get; set; }
        #endregion
        #endregion
    }
}
