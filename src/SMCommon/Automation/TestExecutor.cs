/*
 * Runs a list of test cases against named view objects on a background thread, driving them by
 * reflection. StartExecuting launches ExecutionThread, which resolves each enabled case's view by
 * name and either queues an ICommand on the WPF dispatcher or calls a non-public method directly,
 * writing progress into Status; StopExecuting aborts that thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.Threading;
using talnenia.Common;

namespace SMCommon.Automation
{
	class TestExecutor
	{
        private Thread executionThread;

		private List<TestCase> testCases;
		private List<AutomatedView> views ;
        private string status;
        
        public string Status { get { return this.status; } set { this.status = value; } }
        
        /// <summary>
        /// Walks the logical tree depth-first in pre-order, so a parent is added before its
        /// descendants; it recurses through nodes of any type, and children that are not
        /// DependencyObjects (such as plain string content) are skipped.
        /// </summary>
        static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : System.Windows.DependencyObject
		{
		    IEnumerable children = LogicalTreeHelper.GetChildren(parent);    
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

		public TestExecutor(List<TestCase> tCases, List<AutomatedView> viewList)
		{
			testCases = tCases;
		    views  = viewList;
        }
		

        public void ExecuteControlCommand(Object aView, string aControlCommand, Object parameter = null)
		{
            // If the view has no such property, PItem is null and the next line throws, which
            // ExecutionThread counts as a failure.
            PropertyInfo PItem = aView.GetType().GetProperty(aControlCommand);
            ICommand command = ((ICommand)PItem.GetValue(aView));

            // Background priority runs the command on the UI thread only after higher-priority
            // dispatcher work, so this method returns before the command executes.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                (Action)(() =>
                {

                    command.Execute(parameter);

                })
              );
        }

        public object ExecuteMethod(Object aView, string methodName, string Param, ParamTypes ParamType)
        {
        	object res = null;
        	switch(ParamType) {
        		case ParamTypes.s: {
        			object[] pList = {Param};
        			// Only non-public instance methods are found; a missing one makes GetMethod
        			// return null and Invoke throw. Exceptions from the target arrive wrapped as
        			// the inner exception.
        			res = aView.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(aView, pList);
        			break;
        		}
        		case ParamTypes.i: {
				// A non-numeric Param makes Int32.Parse throw a FormatException before any call.
				object[] pList = {Int32.Parse(Param)};
        			res = aView.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(aView, pList);
        			break;
        		}
        		// Other ParamType values invoke nothing and return null.
        		default: {
        			break;
        		}
        	}
        	return res;
        }
       
        void SwitchTab(int index)
		{
			Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                (Action)(() =>
                        {
                        	List<TabItem> TabList = new List<TabItem>();

                            // TabItems are indexed in the tree's pre-order, so index 0 is the
                            // first one found from the main window; an index past the count throws
                            // on the UI thread.
                            GetLogicalChildCollection(Application.Current.MainWindow, TabList);
                            TabList[index].IsSelected=true;

                        }));
		}

		object GetViewByName(string name) {
			// The first view with a matching name wins when names repeat; null means no match.
			foreach(AutomatedView aView in views) {
        		if (aView.Name == name) {
        			return aView.View;
        		}
        	}
        	return null;
		}

		/// <summary>
		/// Runs the enabled cases in order on their views: a Command that names an ICommand
		/// property of the view goes through ExecuteControlCommand, any other through
		/// ExecuteMethod with the case's ParamType. A failing case is counted and the next runs.
		/// </summary>
		void ExecutionThread()
		{
			int passed = 0, failed = 0;
			foreach (TestCase testCase in testCases)
			{
				if (!testCase.Enabled)
					continue;
				Status = String.Format("Running {0}", testCase.CaseName);
				try
				{
					object aView = GetViewByName(testCase.ViewController);
					if (aView == null)
						throw new ArgumentException("View not found: " + testCase.ViewController);
					if (aView.GetType().GetProperty(testCase.Command)?.PropertyType == typeof(ICommand))
						ExecuteControlCommand(aView, testCase.Command, testCase.Params);
					else
						ExecuteMethod(aView, testCase.Command, testCase.Params, testCase.ParamType);
					// A command case counts as passed once it is queued, since it runs later on
					// the dispatcher.
					passed++;
				}
				catch (Exception e)
				{
					failed++;
					// Unwrapping InnerException shows the target method's own message rather than
					// the reflection wrapper's.
					Status = String.Format("Failed {0}: {1}", testCase.CaseName, (e.InnerException ?? e).Message);
				}
			}
			Status = String.Format("Completed: {0} passed, {1} failed", passed, failed);
		}

        public void StopExecuting()
        {
        	if(executionThread!=null&&executionThread.IsAlive) {
				executionThread.Abort();
				// Clearing the field lets a later StartExecuting start a fresh thread.
				executionThread=null;
			}
        }
        
		public void StartExecuting() {
			try{
				executionThread = new Thread(new ThreadStart(ExecutionThread));
				// As a background thread it does not keep the process alive when the application
				// exits.
				executionThread.IsBackground=true;
				executionThread.Start();
			}catch(Exception){}
		}

	}
}
