using syreMex.Expression;
using syreMex.Plugin.Interface;

namespace syreMex{
	/// <summary>
	/// 内部用のホストインターフェース
	/// </summary>
	internal interface InternalIHost:IHost{
		/// <summary>
		/// プロジェクト名
		/// </summary>
		string ProjectName{
			// Only getters are declared. The interface is internal, so code outside this assembly
			// can reach the host only as IHost.
			get;
		}

		/// <summary>
		/// プロジェクトコード
		/// </summary>
		long ProjectCode{
			get;
		}

		/// <summary>
		/// スニペット
		/// </summary>
		SnippetElement[] SnippetElements{
			get;
		}
	}
}
