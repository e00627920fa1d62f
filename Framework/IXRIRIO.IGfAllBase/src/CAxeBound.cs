using System.ComponentModel;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The x and y axis a graph, grid or shade block is drawn against.
    /// </summary>
    public class CAxeBound : INotifyPropertyChanged
    {
        private CPureAxeCore m_xAxeCore;
        private CPureAxeCore m_yAxeCore;

        public event PropertyChangedEventHandler PropertyChanged;

        public CPureAxeCore xAxeCore
        {
            get { return m_xAxeCore; }
            set { m_xAxeCore = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("xAxeCore")); }
        }

        public CPureAxeCore yAxeCore
        {
            get { return m_yAxeCore; }
            set { m_yAxeCore = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("yAxeCore")); }
        }
    }
}
