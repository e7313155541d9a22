/*
 * Keeps a selector list limited to environments of one type that pass a display predicate.
 * Initialize filters the starting environments and subscribes to environment change messages. Each
 * message is narrowed to the same type and routed to add-or-update or to remove on the base
 * selector. AddOrUpdateObjects first removes entries that now fail the predicate, so a change in
 * an environment's state can drop it from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Utils;

namespace Workstation.ViewModel.Widgets
{
	public class EnvironmentSelectorViewModel<TEnvironment> : WSObjectSelectorViewModel<TEnvironment>
		where TEnvironment : class,IWorkstationEnvironment
	{
		/// <summary>
		/// Defaults to showing every environment. Set it before Initialize, because the initial
		/// list is filtered with it.
		/// </summary>
		public Predicate<TEnvironment> IsDisplayedPredicate { get; set; } = e => true;

		#region Constructors
		
		public EnvironmentSelectorViewModel(IMessenger messenger)
		{
			MessengerInstance = messenger;
		}

		public void Initialize(IEnumerable<IWorkstationEnvironment> availableEnvironments)
		{
			base.Initialize(GetFilteredEnvironments(availableEnvironments));

			// Unregistering first keeps a repeated Initialize from subscribing this handler twice.
			MessengerInstance.Unregister<ChangeEnvironmentMessage>(this);
			MessengerInstance.Register<ChangeEnvironmentMessage>(this, UpdateEnvironments);
		}

		private IEnumerable<TEnvironment> GetFilteredEnvironments(IEnumerable<IWorkstationEnvironment> availableEnvironments)
		{
			if (availableEnvironments == null)
				return new List<TEnvironment>();

			// The query is deferred, so the type check and the predicate run only when the base
			// enumerates it.
			return availableEnvironments.Where(e => (e is TEnvironment) && IsDisplayedPredicate((e as TEnvironment))).Select(e => e as TEnvironment);
		}

		private void UpdateEnvironments(ChangeEnvironmentMessage envChangingMsg)
		{
			var envsToUpdate = envChangingMsg.WorkstationEnvironments.Values.Where(o => o is TEnvironment).Select(e => e as TEnvironment);
			if (envsToUpdate.IsEmpty())
			{
				return;
			}

			switch (envChangingMsg.ChangeType)
			{
				case EnvironmentAction.Add:
				case EnvironmentAction.Update:
				case EnvironmentAction.Connect:
				case EnvironmentAction.Disconnect:
				case EnvironmentAction.ChangeProjectSelection:
					AddOrUpdateObjects(envsToUpdate);
					break;
				case EnvironmentAction.Delete:
					RemoveObjects(envsToUpdate);
					break;
				default:
					break;
			}
		}

		public override int AddOrUpdateObjects(IEnumerable<TEnvironment> objectsToUpdate)
		{
			int affectedItems = 0;

			var invalidObj = objectsToUpdate?.Where(e => !IsDisplayedPredicate(e));
			if (!invalidObj.IsEmpty())
			{
				// Remove invalid objects from source
				affectedItems = base.RemoveObjects(invalidObj);
			}

			var validObj = GetFilteredEnvironments(objectsToUpdate);
			affectedItems += base.AddOrUpdateObjects(validObj);

			return affectedItems;
		}
		#endregion
	}
}
