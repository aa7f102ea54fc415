using System.Net.Http;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using talnenia.Controller;
using System.Security.Cryptography;

namespace talnenia.Common
{
	/// <summary>
	/// MK 데이터 관리
	/// </summary>
	public class MKData : BaseSettings
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="MKData"/> class.
		/// </summary>
		public MKData() : base(ControllerConstants.MKDataFileName) {
		}

		#endregion

		#region Properties

		/// <summary>
		/// Write-only: the property name is the storage key, so renaming it orphans saved values.
		/// </summary>
		public string QuarantinedFiles {
			set { SetProperty(value); }
		}
		public string ExcludedFiles {
			set { SetProperty(value); }
		}

		public string History {
			set {
				SetProperty(value);
			}
		}
		#endregion
	}
}
