using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief The additional value "EasyCommunicationAdapter": each caller of getAdditionalValue
     * gets an adapter of its own over the communication manager.
     **/
    public class CEasyCommunicationAdapterFactory : IAdditionalValueFactory
    {
        private readonly CTV4CommunicationManager m_communicationManager;

        public CEasyCommunicationAdapterFactory(CTV4CommunicationManager a_communicationManager)
        {
            m_communicationManager = a_communicationManager;
        }

        public object createValue()
        {
            return new CEasyCommunicationAdapter(m_communicationManager);
        }
    }
}
