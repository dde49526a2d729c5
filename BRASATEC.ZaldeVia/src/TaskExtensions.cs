using System.Reflection;
using System.Threading.Tasks;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides extensions to the <see cref="System.Threading.Tasks.Task"/>
    /// <remarks>Requires .Net 4.0 or higher</remarks>
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Gets a value that Determines if the Task has been Disposed
        /// </summary>
        /// <param name="t">The <see cref="System.Threading.Tasks.Task"/>.</param>
        /// <returns><c>true</c> if the Task has been Disposed; otherwise, <c>false</c>.</returns>
        /// <example>
        /// <code>
        /// using BRASATEC.ZaldeVia;
        /// using System.Threading.Tasks;
        /// 
        /// public class Usage
        /// {
        ///     public void MyMethod()
        ///     {
        ///         Task task = Task.Factory.StartNew(() => { });
        ///         bool isDisposed = task.IsDisposed();
        ///     }
        /// }
        /// </code>
        /// </example>
        public static bool IsDisposed(this Task t)
        {
            //Get the internal property 'IsDisposed'
            PropertyInfo isDisposedProperty = typeof(Task).GetProperty("IsDisposed", BindingFlags.Instance | BindingFlags.NonPublic);

            // Returns false when this runtime's Task has no non-public IsDisposed property, so
            // false can also mean the state could not be read.
            if (isDisposedProperty == null)
                return false;

            // Reflection on a null instance property target throws TargetException, so t must not
            // be null.
            return (bool)isDisposedProperty.GetValue(t, null);
        }

        /// <summary>
        /// Gets a value that Determines if the Task has been Disposed
        /// </summary>
        /// <param name="t">The <see cref="System.Threading.Tasks.Task`1"/>.</param>
        /// <returns><c>true</c> if the Task has been Disposed; otherwise, <c>false</c>.</returns>
        /// <example>
        /// <code>
        /// using BRASATEC.ZaldeVia;
        /// using System.Threading.Tasks;
        /// 
        /// public class Usage
        /// {
        ///     public void MyMethod()
        ///     {
        ///         Task&lt;bool&gt; task = Task&lt;bool&gt;.Factory.StartNew(() => true);
        ///         bool isDisposed = task.IsDisposed();
        ///     }
        /// }
        /// </code>
        /// </example>
        public static bool IsDisposed<TResult>(this Task<TResult> t)
        {
            //Get the internal property 'IsDisposed'
            PropertyInfo isDisposedProperty = typeof(Task).GetProperty("IsDisposed", BindingFlags.Instance | BindingFlags.NonPublic);

            // The property is looked up on the base Task type, so the same lookup works for every
            // TResult.
            if (isDisposedProperty == null)
                return false;

            return (bool)isDisposedProperty.GetValue(t, null);
        }
    }
}
