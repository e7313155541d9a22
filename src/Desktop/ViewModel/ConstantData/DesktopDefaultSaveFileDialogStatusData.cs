/*
 * Filter that decides which objects the desktop save-file dialog can list. Any container passes
 * whatever its type. Any other object passes only if its type is one of seven listed types.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.Desktop.ViewModel.ConstantData
{
	public class DesktopDefaultSaveFileDialogStatusData : IDefaultSaveFileDialogStatusData
	{
		public Predicate<IWorkstationObject> CanBeDisplayedPredicate => delegate (IWorkstationObject element)
																		{
																			// Checked before the switch, so containers pass
																			// whatever their object type.
																			if (element is IWorkstationContainer)
																				return true;
																			var type = element.WorkstationObjectType;
																			switch (type)
																			{
																				case ClientObjectType.Chart:
																				case ClientObjectType.Dossier:
																				case ClientObjectType.Dataset:
																				case ClientObjectType.Grid:

																				case ClientObjectType.LibraryShortcut:
																				case ClientObjectType.Cube:
																				case ClientObjectType.LocalFile:
																				return true;
																				// An unlisted type that is not a container returns
																				// false and stays hidden.
																				default:
																				return false;
																			}
																		 };
	}
}
