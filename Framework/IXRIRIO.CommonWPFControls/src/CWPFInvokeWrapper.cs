using System;
using System.Windows.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Runs calls on the thread of a WPF object (window, control or application) through its
  /// dispatcher.
  /// </summary>
  public class CWPFInvokeWrapper : IInvokeObject {
    private readonly Dispatcher m_dispatcher;

    public CWPFInvokeWrapper(DispatcherObject a_object) {
      m_dispatcher = a_object.Dispatcher;
    }

    public static explicit operator CWPFInvokeWrapper(DispatcherObject a_object) {
      return a_object == null ? null : new CWPFInvokeWrapper(a_object);
    }

    public bool isInvokeRequired {
      get { return !m_dispatcher.CheckAccess(); }
    }

    /// <summary>
    /// Runs the method on the object's thread and waits for it; on that thread itself it runs at
    /// once.
    /// </summary>
    public object invoke(Delegate a_method, params object[] a_args) {
      return m_dispatcher.Invoke(a_method, a_args);
    }

    /// <summary>
    /// Queues the method on the object's thread and returns at once.
    /// </summary>
    public void beginInvoke(Delegate a_method, params object[] a_args) {
      m_dispatcher.BeginInvoke(a_method, a_args);
    }

    /// <summary>
    /// Runs the calls queued on the object's thread so far (only on that thread).
    /// </summary>
    public void pumpInvokes() {
      if (isInvokeRequired) {
        return;
      }
      DispatcherFrame frame = new DispatcherFrame();
      m_dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
      Dispatcher.PushFrame(frame);
    }
  }
}
