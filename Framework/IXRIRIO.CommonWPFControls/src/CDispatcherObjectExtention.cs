using System;
using System.Windows.Threading;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Queues calls on the thread of a WPF object (see CWPFInvokeWrapper).
  /// </summary>
  public static class CDispatcherObjectExtention {
    public static void beginInvoke(this DispatcherObject a_object, Delegate a_method, params object[] a_args) {
      new CWPFInvokeWrapper(a_object).beginInvoke(a_method, a_args);
    }
  }
}
