/*
 * Drives WPF views by reflection for automated runs. It finds a named ICommand property or a
 * non-public instance method on a view object and invokes it, and it selects tabs in the main
 * window by walking the logical tree. Commands and tab switches are queued on the application
 * dispatcher at Background priority, so they run on the UI thread after the caller has returned.
 * StartExecuting runs ExecutionThread on a background thread, which StopExecuting aborts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace talnenia.Common
{
    class AutomationExecutor
    {
        public string CurrentTestName { get; set; }
        Thread t;
        List<TestCase> testCases;
        List<AutomatedView> automatedViews;

        public AutomationExecutor(List<TestCase> tCases, List<AutomatedView> viewList)
        {
            testCases = tCases;
            automatedViews = viewList;
        }

        public void ExecuteControlCommand(object aView, string aControlCommand, object parameter = null)
        {
            // GetProperty finds only public properties by name, and the value must be an ICommand
            // or the cast throws.
            PropertyInfo controlCommand = aView.GetType().GetProperty(aControlCommand);
            ICommand cmd = (ICommand)controlCommand.GetValue(aView);
            // BeginInvoke does not wait, so the command runs later on the UI thread and its
            // exceptions never reach this caller.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                cmd.Execute(parameter);
            }));
        }

        public object ExecuteMethod(object aView, string methodName, string Param, ParamTypes ParamType)
        {
            Object result = null;
            // ParamType picks the single argument: s passes Param as a string, and i parses it
            // with Int32.Parse, which throws on non-numeric text. Any other value invokes nothing
            // and returns null.
            if(ParamType==ParamTypes.s)
            {
                object[] Params = {Param};
                result = aView.GetType().GetMethod(methodName,
                                                BindingFlags.NonPublic |
                                                BindingFlags.Instance).Invoke(aView, Params);
            }
            else if(ParamType==ParamTypes.i)
            {
                object[] Params = { Int32.Parse(Param) };
                result = aView.GetType().GetMethod(methodName,
                                                BindingFlags.NonPublic |
                                                BindingFlags.Instance).Invoke(aView, Params);
            }

            return result;
        }

        private void SwitchTab(int index)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                List<TabItem> myTabItems = new List<TabItem>();
                GetLogicalChildCollection(Application.Current.MainWindow, myTabItems);
                // The index counts TabItems in depth-first logical-tree order across every tab
                // control in the main window; for example, index 2 selects the third TabItem
                // found.
                var controlCommand = myTabItems[index];
                controlCommand.IsSelected = true;
            }));
        }

        /// <summary>
        /// Populates logical child views inside containers such as Grind, Canvas, etc
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="logicalCollection"></param>
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            // A match is added before its own children are searched, so a parent comes before the
            // items nested in it.
            var children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        private object GetViewByName(string name)
        {
            foreach(var view in automatedViews)
            {
                if(view.Name==name)
                {
                    return view.View;
                }
            }
            return null;
        }

        private void ExecutionThread()
        {
        }

        public void StopExecuting()
        {
            // Only a live thread is aborted, and t is cleared so that a later StartExecuting
            // creates a new thread.
            if (t != null && t.IsAlive)
            {
                t.Abort();
                t = null;
            }
        }

        public void StartExecuting()
        {
            try
            {
                t = new Thread(() =>
                {
                    ExecutionThread();
                });

                // As a background thread, it does not keep the process alive when the application
                // exits.
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception)
            {
            }
        }
    }
}
