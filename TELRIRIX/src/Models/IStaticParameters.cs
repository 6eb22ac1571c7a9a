/*
 * Keeps the seven fixed strings a unit reports, each starting empty rather than null, and raises
 * PropertyChanged under the property's own name on every set, so a view bound to a derived
 * instance refreshes field by field. The setters never compare with the old value, so assigning
 * the same text again still notifies.
 */
using System.ComponentModel;

namespace TELRIRIX.Models
{
    /// <summary>
    /// Base of the classes that show a unit's fixed information: the seven strings every unit
    /// reports, with change notification for bound views.
    /// </summary>
    public abstract class IStaticParameters : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so that derived classes can raise notifications for the properties they add.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no handler attached, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Parameters
        /// <summary>
        /// An empty default lets a bound view show a blank field before the first read instead of
        /// null.
        /// </summary>
        private string m_ModelID = string.Empty;
        public string ModelID
        {
            get { return m_ModelID; }
            // The name passed must match the property name exactly, or a binding to it will not
            // refresh.
            set { m_ModelID = value; OnPropertyChanged("ModelID"); }
        }

        private string m_Model = string.Empty;
        public string Model
        {
            get { return m_Model; }
            set { m_Model = value; OnPropertyChanged("Model"); }
        }

        private string m_ManufacturingLocation = string.Empty;
        public string ManufacturingLocation
        {
            get { return m_ManufacturingLocation; }
            set { m_ManufacturingLocation = value; OnPropertyChanged("ManufacturingLocation"); }
        }

        private string m_ManufacturingDate = string.Empty;
        public string ManufacturingDate
        {
            get { return m_ManufacturingDate; }
            set { m_ManufacturingDate = value; OnPropertyChanged("ManufacturingDate"); }
        }

        private string m_SerialNumber = string.Empty;
        public string SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; OnPropertyChanged("SerialNumber"); }
        }

        private string m_HWRevision = string.Empty;
        public string HWRevision
        {
            get { return m_HWRevision; }
            set { m_HWRevision = value; OnPropertyChanged("HWRevision"); }
        }

        private string m_FWRevision = string.Empty;
        public string FWRevision
        {
            get { return m_FWRevision; }
            set { m_FWRevision = value; OnPropertyChanged("FWRevision"); }
        }
        #endregion
    }
}
