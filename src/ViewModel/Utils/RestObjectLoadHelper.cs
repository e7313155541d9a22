/*
 * Loads every page of a paged REST query for one project, passing each page's items to a callback
 * as soon as that page arrives. The first page is fetched alone to learn the total item count. The
 * remaining pages then run with at most five requests in flight, and a new one starts whenever one
 * finishes, so callbacks follow completion order rather than page order. Failures are collected
 * and returned, while a requested cancellation is thrown to the caller after each step.
 */
namespace Workstation.ViewModel.Utils
{
	using Common.Logging;
	using Model.Domain;
	using Model.Domain.RestServer;
	using Model.DTO.Rest;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public class RestObjectLoadHelper
	{
		private static readonly ILog _logger = LogManager.GetLogger(typeof(RestObjectLoadHelper).FullName);

		public static async Task<List<Exception>> PerformCallPagePerProjectPage(
			RestProject restProject,
			Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> callToExecute,
			Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
			int ITEMS_PER_PAGE, CancellationToken token)
		{
			var allEx = new List<Exception>();

			int numberOfRemainingPages = 0;
			try
			{
				var firstPage = await callToExecute(restProject, 0, ITEMS_PER_PAGE);

				partialResultCallBack.Invoke(firstPage.Result);

				// Example: 250 items at 100 per page gives ceil(150/100) = 2 more pages, at
				// offsets 100 and 200; 50 items gives ceil(-0.5) = 0, so nothing more is
				// requested.
				numberOfRemainingPages = (int)Math.Ceiling((double)(firstPage.TotalItems - ITEMS_PER_PAGE) / ITEMS_PER_PAGE);
			}
			catch (OperationCanceledException e)
			{
				// Ignore
				_logger.Debug("Operation was canceled", e);
			}
			catch (Exception ex)
			{
				allEx.Add(ex);
			}

			// If the first call failed, the remaining count is still 0, so only its exception is
			// returned.
			token.ThrowIfCancellationRequested();

			var taskList = new List<Task<PaginationResult<IWorkstationObject>>>(5);
			int iteration = 1;
			// iteration is declared outside the loop so that the refill step below resumes at the
			// next unrequested page.
			for (; iteration <= numberOfRemainingPages && iteration <= 5; iteration++)
			{
				// Ignore the first page, since it has already been loaded for offset 0
				var offset = iteration * ITEMS_PER_PAGE;

				taskList.Add(
					Task.Run(async () => await callToExecute(restProject, offset, ITEMS_PER_PAGE),
						token)
					);
			}

			while (taskList.Count > 0)
			{
				Task<PaginationResult<IWorkstationObject>> firstFinishedTask = null;
				try
				{
					firstFinishedTask = await Task.WhenAny(taskList);
					// Removing the task before awaiting it keeps a faulted task from being picked
					// again; awaiting it rethrows its failure into the catches below.
					taskList.Remove(firstFinishedTask);
					var partialResult = await firstFinishedTask;
					partialResultCallBack(partialResult.Result);
				}
				catch (OperationCanceledException e)
				{
					// Ignore
					_logger.Debug("Operation was canceled", e);
				}
				catch (Exception ex)
				{
					allEx.Add(ex);
				}

				token.ThrowIfCancellationRequested();

				// Execute the next one, if there are any remaining
				if (iteration <= numberOfRemainingPages)
				{
					var offset = iteration * ITEMS_PER_PAGE;

					taskList.Add(callToExecute(restProject, offset, ITEMS_PER_PAGE));
					iteration++;
				}
			}

			return allEx;
		}
	}
}
