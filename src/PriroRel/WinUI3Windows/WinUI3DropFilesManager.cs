/*
 * Enables dropping files and folders onto a WinUI element. RegisterDrop turns on AllowDrop and
 * subscribes both handlers. OnDragOver offers Copy only when the data holds at least one file or
 * folder, and OnDrop collects their paths and passes the list to OpenFilesManager. Both handlers
 * await the storage items asynchronously.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Windows.Storage;

using DragEventHandler = Microsoft.UI.Xaml.DragEventHandler;
using DragEventArgs = Microsoft.UI.Xaml.DragEventArgs;
using DataPackageOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation;


namespace PriroRel.WinUI3Windows
{
	using UIC.Managers;
	using TALSALIA.PEWrapper;


    public static class WinUI3DropFilesManager
	{
		private const string DROP_FORMAT = "FileDrop";

		public static void RegisterDrop(UIElement element)
		{
			element.AllowDrop = true;
			element.Drop += OnDrop;
			element.DragOver += OnDragOver;
		}

		public static void UnRegisterDrop(UIElement element)
		{
			element.AllowDrop = false;
			element.DragOver -= OnDragOver;
		}

		static async void OnDrop(object s, DragEventArgs e)
		{
			if (e.DataView.Contains(DROP_FORMAT))
			{
				List<string> FilesList = new List<string>();

				// Items that are neither a folder nor a file are skipped, so an empty list can
				// reach OpenFilesManager.
				var items = await e.DataView.GetStorageItemsAsync();


				foreach (var item in items)
				{
					var folder = item as StorageFolder;
					if (folder != null)
					{
						FilesList.Add(folder.Path);
					}

					var file = item as StorageFile;
					if (file != null)
					{
						FilesList.Add(file.Path);
					}
				}

				OpenFilesManager.Do(new DialogOwner(), FilesList);
			}

		}

		static async void OnDragOver(object sender, DragEventArgs e)
		{
			if (e.DataView.Contains(DROP_FORMAT))
			{
				// The deferral keeps the drag waiting while the items are awaited, so the
				// AcceptedOperation set after the await still takes effect.
				var deferral = e.GetDeferral();
				bool found = false;

				var items = await e.DataView.GetStorageItemsAsync();
				foreach (var item in items)
				{
					if (item is StorageFile || item is StorageFolder)
					{
						found = true;
						break;
					}
				}

				e.AcceptedOperation = found ? DataPackageOperation.Copy : DataPackageOperation.None; ;

				deferral.Complete();
			}
			else
			{
				// Data without the file-drop format is refused outright.
				e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
			}
		}
	}
}
