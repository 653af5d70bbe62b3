/*
 * Holds the name entered for a cell grid and notifies bindings each time it is set.
 */
using GalaSoft.MvvmLight;

namespace JALTEVIK.ViewModels
{
	public class SaveAsViewModel : ObservableObject
	{
		private string _cellGridName;

		public string CellGridName
		{
			get { return _cellGridName; }
			set 
			{
				_cellGridName = value;
				RaisePropertyChanged("CellGridName");
			}
		}

	}
}
