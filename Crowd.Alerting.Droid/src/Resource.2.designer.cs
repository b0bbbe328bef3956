#pragma warning disable 1591

namespace Crowd.Alerting.Droid {
    
    
    /// <summary>
    ///  Fallback class for resource IDs when no generator is present or active.
    /// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
