/*
 * Exposes a CReadParameterModel to data binding. Each property reads and writes straight through
 * to the wrapped model and then raises a change notification under its own name.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
	public class CReadParameterViewModel(CReadParameterModel a_ReadParameterModel) : NotificationObject
	{
		private readonly CReadParameterModel m_ReadParameterModel = a_ReadParameterModel;

		public CReadParameterModel Model
			=> m_ReadParameterModel;


		public int Id
		{
			get { return m_ReadParameterModel.Id; }
			set
			{
				// The notification is raised on every set, with no check on whether the value
				// changed.
				m_ReadParameterModel.Id = value;
				OnPropertyChanged("Id");
			}
		}

		public string Name
		{
			get { return m_ReadParameterModel.Name; }
			set
			{
				m_ReadParameterModel.Name = value;
				OnPropertyChanged("Name");
			}
		}

		public TTreeItemTypes Type
		{
			// A model Type of null reads as the default TTreeItemTypes value, so the view never
			// sees null.
			get { return m_ReadParameterModel.Type.GetValueOrDefault(); }
			set
			{
				m_ReadParameterModel.Type = value;
				OnPropertyChanged("Type");
			}
		}

	}
}
