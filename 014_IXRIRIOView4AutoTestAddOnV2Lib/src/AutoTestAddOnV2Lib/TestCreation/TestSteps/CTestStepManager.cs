/*
 * Registry and factory for test steps. On first use the static constructor finds every
 * CTestStepBase subclass in the same assembly, creates one instance of each and registers it after
 * checking its six component types and recording its error types. Callers then look steps up by
 * name and build the chain by reflection: the model through a static Load, the execution model
 * from step and model, the view models from the execution model, and the views from their view
 * models. All state is static and shared by the whole process.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public class CTestStepManager
{
    private static Dictionary<string, CTestStepBase> m_RegisteredSteps = new();

    /// <summary>
    /// Each registered error type is kept both in this list and in the dictionary below, keyed by
    /// its UniqueName; Register adds to both together.
    /// </summary>
    private static List<CTestStepRegisteredErrorType> m_RegisteredErrorTypes = new();
    
    private static Dictionary<string, CTestStepRegisteredErrorType> m_RegisteredErrorTypesDict = new();

    private CTestStepManager()
    {
        
    }

    /// <summary>
    /// Each found type needs a public parameterless constructor for Activator.CreateInstance. Any
    /// exception here, such as a duplicate name or a failed type check, surfaces as a
    /// TypeInitializationException on first access to any static member.
    /// </summary>
    static CTestStepManager()
    {
        List<Type> types = typeof(CTestStepBase).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(CTestStepBase))).ToList();

        foreach (Type type in types)
        {
            Register((CTestStepBase)Activator.CreateInstance(type)!);
        }
    }

    /// <summary>
    /// Builds a new list on each call, so callers may change it without touching the registry.
    /// </summary>
    public static List<CTestStepBase> RegisteredSteps => m_RegisteredSteps.Values.ToList();

    public static CTestStepBase GetTestStep(string a_StepName)
    {
        CTestStepBase? step = m_RegisteredSteps.GetValueOrDefault(a_StepName);

        // An unknown name throws instead of returning null, so every name-based Create overload
        // throws for unregistered steps.
        if (step == null)
        {
            throw new TypeLoadException($"Test Step {a_StepName} is not registered.");
        }
        
        return step;
    }

    public static void Register(CTestStepBase a_TestStep)
    {
        // IsSubclassOf is false for the base type itself, so each component must be a derived
        // type, not the base class.
        if (!a_TestStep.Model.IsSubclassOf(typeof(CTestStepBaseModel)))
        {
            throw new InvalidOperationException($"Model is not subclass of {nameof(CTestStepBaseModel)} (Test Step {a_TestStep.Name})");
        }
        
        if (!a_TestStep.ExecutionModel.IsSubclassOf(typeof(CTestStepBaseExecutionModel)))
        {
            throw new InvalidOperationException($"ExecutionModel is not subclass of {nameof(CTestStepBaseExecutionModel)} (Test Step {a_TestStep.Name})");
        }
        
        if (!a_TestStep.MainViewModel.IsSubclassOf(typeof(CTestStepBaseMainViewModel)))
        {
            throw new InvalidOperationException($"MainViewModel is not subclass of {nameof(CTestStepBaseMainViewModel)} (Test Step {a_TestStep.Name})");
        }

        if (!a_TestStep.MainView.IsSubclassOf(typeof(CTestStepBaseMainView)))
        {
            throw new InvalidOperationException($"MainView is not subclass of {nameof(CTestStepBaseMainView)} (Test Step {a_TestStep.Name})");
        }

        if (!a_TestStep.PreviewViewModel.IsSubclassOf(typeof(CTestStepBasePreviewViewModel)))
        {
            throw new InvalidOperationException($"PreviewViewModel is not subclass of {nameof(CTestStepBasePreviewViewModel)} (Test Step {a_TestStep.Name})");
        }
        
        if (!a_TestStep.PreviewView.IsSubclassOf(typeof(CTestStepBasePreviewView)))
        {
            throw new InvalidOperationException($"PreviewView is not subclass of {nameof(CTestStepBasePreviewView)} (Test Step {a_TestStep.Name})");
        }

        // Names are class names without namespace, so two step classes with the same name in
        // different namespaces cannot both register.
        if (m_RegisteredSteps.ContainsKey(a_TestStep.UniqueName))
        {
            throw new ArgumentException($"Test Step '{a_TestStep.UniqueName}' already exists. It must be unique");
        }

        // The step is stored before its error types are processed, so an exception in the loop
        // below leaves the step registered with only the error types handled so far.
        m_RegisteredSteps.Add(a_TestStep.UniqueName, a_TestStep);

        foreach (CTestStepBaseErrorType errorType in a_TestStep.ErrorTypes)
        {
            CTestStepRegisteredErrorType registeredErrorType;
            
            if (errorType.ParentType != null)
            {
                // A fresh parent instance is made to read its UniqueName; if that name is already
                // registered, the registered copy, which carries its own parent, replaces it, so
                // chains link fully only when the parent was registered earlier. A ParentType that
                // is not a CTestStepBaseErrorType yields null and throws below.
                CTestStepBaseErrorType? parentErrorType = Activator.CreateInstance(errorType.ParentType) as CTestStepBaseErrorType;

                if (parentErrorType != null && m_RegisteredErrorTypesDict.ContainsKey(parentErrorType.UniqueName))
                {
                    parentErrorType = m_RegisteredErrorTypesDict[parentErrorType.UniqueName];
                }

                if (parentErrorType == null)
                {
                    throw new ArgumentException($"Error creating instance of error type {errorType.ParentType.Name}");
                }

                registeredErrorType = new CTestStepRegisteredErrorType(errorType, parentErrorType);
            }
            else
            {
                registeredErrorType = new CTestStepRegisteredErrorType(errorType);
            }
            
            // Dictionary.Add throws ArgumentException if another error type already used this
            // UniqueName.
            m_RegisteredErrorTypesDict.Add(errorType.UniqueName, registeredErrorType);
            m_RegisteredErrorTypes.Add(registeredErrorType);
        }
    }

    public static CTestStepBaseModel? CreateModel(string a_StepName, CTurboDataSet a_Ds)
        => CreateModel(GetTestStep(a_StepName), a_Ds);

    /// <summary>
    /// Calls a public static method named Load on the model type with the data set; a missing Load
    /// throws NullReferenceException, and a result that is not a CTestStepBaseModel becomes null.
    /// </summary>
    public static CTestStepBaseModel? CreateModel(CTestStepBase a_TestStep, CTurboDataSet a_Ds)
        => a_TestStep.Model.GetMethod("Load")!.Invoke(null, new object[] {a_Ds}) as CTestStepBaseModel;

    public static CTestStepBaseExecutionModel? CreateExecutionModel(string a_StepName, CTestStepBaseModel a_Model)
        => CreateExecutionModel(GetTestStep(a_StepName), a_Model);

    /// <summary>
    /// The execution model type needs a constructor taking the step and the model, as
    /// CTestStepWriteParameterExecutionModel has.
    /// </summary>
    public static CTestStepBaseExecutionModel? CreateExecutionModel(CTestStepBase a_TestStep, CTestStepBaseModel a_Model)
        => Activator.CreateInstance(a_TestStep.ExecutionModel, new object[] { a_TestStep , a_Model }) as CTestStepBaseExecutionModel;

    public static CTestStepBaseMainViewModel? CreateMainViewModel(CTestStepBaseExecutionModel a_ExecutionModel)
    {
        // The step is taken from the execution model, so no name lookup is needed.
        CTestStepBase testStep = a_ExecutionModel.TestStepBase;

        return Activator.CreateInstance(testStep.MainViewModel, new object[] { testStep, a_ExecutionModel }) as
            CTestStepBaseMainViewModel;
    }

    public static CTestStepBaseMainView? CreateMainView(string a_StepName, CTestStepBaseMainViewModel a_MainViewModel)
        => CreateMainView(GetTestStep(a_StepName), a_MainViewModel);
        
    public static CTestStepBaseMainView? CreateMainView(CTestStepBase a_TestStep, CTestStepBaseMainViewModel a_MainViewModel)
        => Activator.CreateInstance(a_TestStep.MainView, new object[] { a_TestStep, a_MainViewModel }) as CTestStepBaseMainView;

    public static CTestStepBasePreviewViewModel? CreatePreviewViewModel(string a_StepName,
        CTestStepBaseExecutionModel a_ExecutionModel)
        => CreatePreviewViewModel(GetTestStep(a_StepName), a_ExecutionModel);
    
    public static CTestStepBasePreviewViewModel? CreatePreviewViewModel(CTestStepBase a_TestStep,
        CTestStepBaseExecutionModel a_ExecutionModel)
        => Activator.CreateInstance(a_TestStep.PreviewViewModel, new object[]
        {
            a_TestStep, a_ExecutionModel
        }) as CTestStepBasePreviewViewModel;

    public static CTestStepBasePreviewView? CreatePreviewView(string a_StepName,
        CTestStepBasePreviewViewModel a_PreviewViewModel)
        => CreatePreviewView(GetTestStep(a_StepName), a_PreviewViewModel);
        
    public static CTestStepBasePreviewView? CreatePreviewView(CTestStepBase a_TestStep,
        CTestStepBasePreviewViewModel a_PreviewViewModel)
        => Activator.CreateInstance(a_TestStep.PreviewView, new object[]
        {
            a_TestStep, a_PreviewViewModel
        }) as CTestStepBasePreviewView;
}
