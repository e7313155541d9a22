/*
 * Wraps a user's quota for editing, keeping a size string that can be typed directly or set from a
 * picked option, and flags whether that size is acceptable.
 */
using System;
using Workstation.Model.DTO;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Classes
{
	public class UserQuotaDataItem : WidgetCollectionDataItem<UserQuotaDTO>
	{
		private ILocalizedConstantsService _localizedConstantsService;
		private string _size;
		private string _selectedOption;
		private bool _isValid = true;

	    public UserQuotaDataItem(UserQuotaDTO data, ILocalizedConstantsService localizedConstantsService) : base(data)
	    {
		    // The initial size is taken from the DTO without validation, so IsValid starts true
		    // whatever the stored value is.
		    _size = DataItem.Size;
			_localizedConstantsService = localizedConstantsService; 
	    }

		public string UserName => DataItem.User.Name;

	    public string UserId => DataItem.User.Id;

		public string Size 
	    {
		    get { return _size; }
		    // An unchanged value returns early. Otherwise the new size is validated and the
		    // selected option is cleared, so a typed value no longer shows a picked choice.
		    set
		    {
				if(_size == value)
					return;

				_size = value;

				IsValid = ValidateQuotaSize(Size);

				RaisePropertyChanged(nameof(Size));
				_selectedOption = null;
				RaisePropertyChanged(nameof(SelectedOption));
			}
	    }

	    public bool IsValid
	    {
		    get { return _isValid; }
		    set { _isValid = value;
			    RaisePropertyChanged(nameof(IsValid));
		    }
	    }

	    public string SelectedOption
	    {
		    get { return _selectedOption; }
		    set
		    {
			    _selectedOption = value;
			    Size = _selectedOption;
				RaisePropertyChanged(nameof(SelectedOption));
			}
	    }

		/// <summary>
		/// The localized Unlimited or DefaultQuota text is accepted, as is any whole number of 1 or
		/// more; for example, "10" passes, while "0", "-5" and "1.5" fail.
		/// </summary>
		private bool ValidateQuotaSize(string quota)
		{
			if (string.Equals(quota, _localizedConstantsService.Unlimited) || string.Equals(quota, _localizedConstantsService.DefaultQuota))
			{
				return true;
			}
					
			int result;
			if (int.TryParse(quota, out result) && result >= 1)
			{
				return true;
			}

			return false;
		}
	}
}
