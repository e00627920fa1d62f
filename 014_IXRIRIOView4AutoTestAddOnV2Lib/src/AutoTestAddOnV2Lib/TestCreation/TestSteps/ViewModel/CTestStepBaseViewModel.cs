
/*
 * View-model base that only keeps the model given to its constructor in a protected field for
 * subclasses.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;

public class CTestStepBaseViewModel {
  protected CTestStepBaseModel m_Model;
  public CTestStepBaseViewModel( CTestStepBaseModel a_Model ) {
    m_Model = a_Model;
   }

}
