/*
 * Filter that decides which objects the desktop client's object properties may display. Only
 * dossiers pass.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.Desktop.ViewModel.ConstantData
{	
	public class DesktopDefaultObjectPropertiesStatusData : IDefaultObjectPropertiesStatusData
	{
		/// <summary>
		/// Every other object type, containers included, yields false. A null element would throw
		/// when its type is read.
		/// </summary>
		public Predicate<IWorkstationObject> CanBeDisplayedPredicate => delegate (IWorkstationObject element)
																		{
																			var type = element.WorkstationObjectType;
																			switch (type)
																			{
																				case ClientObjectType.Dossier:
																				return true;
																				default:
																				return false;
																			}
																		 };
	}
}
