/*
 * Holds records of five version strings plus entry, host and site identifiers, a container
 * exposing a bindable collection of those records, and the empty WPF application class.
 */
using System.Windows;
using System.Windows.Controls;

namespace NXEnvironmentalCollectiveChange
{
	/// <summary>
	/// VOの作成
	/// </summary>
	public class InstallInformationList
	{
		public string CMVersion { get; set; }

		public string ACVersion { get; set; }

		public string FAVersion { get; set; }

		public string HRVersion { get; set; }

		public string PRVersion { get; set; }

		public string EntryID { get; set; }
		public string HostName { get; set; }
		public string SiteName { get; set; }
	}

	/// <summary>
	/// データバインディング用クラス
	/// </summary>
	public class BooksData
	{
		/// <summary>
		/// BOOKSデータへのアクセス用
		/// </summary>
		public BooksData()
		{
		}

		/// <summary>
		/// Starts as null because the constructor sets nothing, so callers must assign a collection
		/// before adding records.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<InstallInformationList> BookList { get; set; }
	}

	/// <summary>
	/// App
	/// </summary>
	public partial class App : Application
	{
	}
}
