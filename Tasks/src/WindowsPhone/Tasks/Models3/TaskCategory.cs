/*
 * Stores task categories in the Sterling database and can mirror each one as a pinned live tile.
 * Save writes the record and, unless batched, flushes and refreshes the tile; the batch SaveAsync
 * saves every item first, flushes once, then refreshes the tiles. Renaming a stored category while
 * sync providers are defined stamps a new modification time on each of its tasks. Deleting removes
 * the record and its tile, and can delete its tasks too. Tile images are drawn from a CategoryTile
 * control into a JPEG in isolated storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.Sterling.Indexes;
using Telerik.WindowsPhone.Tasks.Views;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Telerik.WindowsPhone.Tasks.Models3
{
	public class TaskCategory : BaseModel, ILiveTilePublisher
	{
		/// <summary>
		/// All tile operations go through this helper, which receives this category as its
		/// publisher.
		/// </summary>
		private LiveTileHelper liveTileHelper;

		public TaskCategory()
		{
			this.ColorInfoId = 1;
			this.IconId = 1;
			this.liveTileHelper = new LiveTileHelper { Publisher = this };
		}

		public string Name { get; set; }
		public int IconId { get; set; }
		public int ColorInfoId { get; set; }
		public Uri TileUri
		{
			get
			{
				// Target page of the pinned tile; for Id 5 this is
				// /Views/ViewCategory.xaml?CategoryId=5&ident=TelerikTasks_Category_5.
				return new Uri("/Views/ViewCategory.xaml?CategoryId=" + this.Id + "&ident=" + this.TileIdentificator, UriKind.Relative);
			}
		}
		public Uri IconUri
		{
			get
			{
				return new Uri("/Images/Categories/img-" + IconId + ".png", UriKind.RelativeOrAbsolute);
			}
		}

		public string TileIdentificator
		{
			get
			{
				// Including the Id makes this unique per category; it also names the tile image,
				// e.g. TelerikTasks_Category_5.jpg.
				return "TelerikTasks_Category_" + this.Id;
			}
		}

		private string TileImageFileName
		{
			get
			{
				return this.TileIdentificator + ".jpg";
			}
		}

		public static IEnumerable<TaskCategory> GetAll()
		{
			// Ordered by primary key; each category is loaded lazily as the sequence is
			// enumerated.
			return SterlingService.Current.CurrentDatabase.Query<TaskCategory, int>().OrderBy(k => k.Key).Select(k => k.LazyValue.Value);
		}

		public static TaskCategory GetById(int categoryId)
		{
			return SterlingService.Current.CurrentDatabase.Load<TaskCategory>(categoryId);
		}

		public static void CreateDefaultCategories()
		{
			// The defaults are written straight to the database rather than through Save, so no
			// tile or sync logic runs; one Flush at the end stores all eight.
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.ToDoCategoryName, ColorInfoId = 1, IconId = 28 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.PersonalCategoryName, ColorInfoId = 3, IconId = 12 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.BussinessCategoryName, ColorInfoId = 9, IconId = 19 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.CallCategoryName, ColorInfoId = 4, IconId = 22 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.ShoppingCategoryName, ColorInfoId = 6, IconId = 27 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.IdeaCategoryName, ColorInfoId = 7, IconId = 23 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.SportCategoryName, ColorInfoId = 10, IconId = 17 });
			SterlingService.Current.CurrentDatabase.Save(new TaskCategory { Name = Strings.StudyCategoryName, ColorInfoId = 8, IconId = 8 });

			SterlingService.Current.CurrentDatabase.Flush();
		}

		public override void MarkAsDeleted()
		{
			base.MarkAsDeleted();
		}

		/// <summary>
		/// Equality rests on Id alone, so separately loaded copies of one category compare equal;
		/// GetHashCode matches this.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is TaskCategory)
			{
				return (obj as TaskCategory).Id == this.Id;
			}

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return this.Id.GetHashCode();
		}


		public string ComposeExportToEmail()
		{
			var exportEmailBody = "Tasks for category: " + this.Name + "\n";
			// Only uncompleted tasks are exported, each preceded by a separator line.
			var activeTasks = this.GetActiveTasks();

			foreach (var task in activeTasks)
			{
				exportEmailBody += "******************\n";
				exportEmailBody += task.LazyValue.Value.ComposeExportToEmail() + "\n";
			}

			return exportEmailBody;
		}

		public static void SaveAsync(List<TaskCategory> categoryList)
		{
			// Save(true) skips the per-item flush, so the whole list is flushed once, and tiles
			// are refreshed only after the data is flushed.
			foreach (var item in categoryList)
			{
				item.Save(true);
			}

			SterlingService.Current.CurrentDatabase.Flush();

			foreach (var item in categoryList)
			{
				item.UpdateDependentResources(false);
			}
		}

		public override void Save()
		{
			this.Save(false);
		}

		public void Save(bool isAsync)
		{
			base.Save();

			// A category already stored (positive Id) is compared with its stored copy; this must
			// run before this category's own save below overwrites that copy.
			if (SynchronizationManager.AreProvidersDefined && this.Id > 0)
			{
				var oldModel = SterlingService.Current.CurrentDatabase.Load<TaskCategory>(Id);

				if (oldModel != null && oldModel.Name != this.Name)
				{
					ModifyAllTasks();
				}
			}

			SterlingService.Current.CurrentDatabase.Save(this);

			// In batch mode the caller must flush and refresh tiles, as SaveAsync does.
			if (!isAsync)
			{
				SterlingService.Current.CurrentDatabase.Flush();
				UpdateDependentResources(false);
			}
		}

		private void ModifyAllTasks()
		{
			var allTasks = this.GetAllTasks();
			var modifiedTasks = new List<Task>();
			foreach (var item in allTasks)
			{
				var task = item.LazyValue.Value;
				// Completed and active tasks alike get the new time, then are saved together.
				task.LastModifiedDate = DateTime.Now;
				modifiedTasks.Add(task);
			}

			Task.SaveAsync(modifiedTasks);
		}

		public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetAllTasks()
		{
			// The index key holds the category Id first and the completion flag second;
			// GetActiveTasks also keeps only entries whose flag is false.
			return SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_CategoryId_IsCompleted").Where(k => k.Index.Item1 == this.Id);
		}

		public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetActiveTasks()
		{
			return SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_CategoryId_IsCompleted").Where(k => k.Index.Item1 == this.Id).Where(k => !k.Index.Item2);
		}

		public override void Delete()
		{
			base.Delete();

			// The record is flushed before the tile is removed.
			SterlingService.Current.CurrentDatabase.Delete(this);

			SterlingService.Current.CurrentDatabase.Flush();
			this.UpdateDependentResources(true);
		}

		public void Delete(bool deleteTasks)
		{
			if (deleteTasks)
			{
				// Each task is collected and deleted with true, then the whole list goes to
				// Task.DeleteAsync before the category record is removed.
				var tasks = new List<Task>();
				foreach (var item in this.GetAllTasks())
				{
					var task = item.LazyValue.Value;
					tasks.Add(task);

					task.Delete(true);
				}

				Task.DeleteAsync(tasks);
			}

			this.Delete();
		}

		#region ILiveTilePublisher members

		public StandardTileData CreateTileData()
		{
			// The image is redrawn every time tile data is built, and the tile reads it through an
			// isostore URI.
			this.UpdateTileImages();
			return new StandardTileData
			{
				BackgroundImage = new Uri("isostore:/" + ApplicationHelpers.TILES_FOLDER + "/" + this.TileImageFileName, UriKind.Absolute),
			};
		}

		public bool UpdateTile()
		{
			return this.liveTileHelper.UpdateTile();
		}

		public ShellTile GetTile()
		{
			return this.liveTileHelper.GetTile();
		}

		public void DeleteTile()
		{
			this.liveTileHelper.DeleteTile();
		}

		public void DeleteTileData()
		{
			var tile = this.GetTile();
			// Returns early while a tile still exists, so the image is deleted only once no tile
			// is pinned.
			if (tile != null)
			{
				return;
			}

			string localImagePath = System.IO.Path.Combine(ApplicationHelpers.TILES_FOLDER, this.TileImageFileName);
			this.DeleteAsset(localImagePath);
		}

		public void CreateTile()
		{
			liveTileHelper.CreateTile();
		}

		#endregion ILiveTilePublisher members

		#region Live tile logic

		private void UpdateTileImages()
		{
			CategoryTile tile = new CategoryTile { Category = this };
			tile.Create();
			// Layout has to run before rendering; the control is laid out as a 173 by 173 pixel
			// square.
			tile.Measure(new Size(173, 173));
			tile.Arrange(new Rect(0, 0, 173, 173));

			WriteableBitmap bitmap = new WriteableBitmap(tile, null);
			this.SaveSecondaryTileImage(bitmap);
		}

		internal void SaveSecondaryTileImage(WriteableBitmap bitmap)
		{
			string imageFilePath = ApplicationHelpers.TILES_FOLDER + "/" + this.TileImageFileName;
			using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
			{
				using (var stream = store.OpenFile(imageFilePath, System.IO.FileMode.Create))
				{
					// Orientation 0, quality 100; FileMode.Create replaces any earlier image for
					// this category.
					bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
				}
			}
		}

		private void UpdateDependentResources(bool isDeleting)
		{
			// On save the tile is refreshed only if one is already pinned; on delete it is
			// removed.
			if (!isDeleting)
			{
				var tile = this.GetTile();
				if (tile != null)
				{
					this.UpdateTile();
				}
			}
			else
			{
				this.DeleteTile();
			}
		}

		internal void OnTaskUpdate(bool isDeleting)
		{
			// Refreshes the tile only when one is pinned.
			var tile = this.GetTile();
			if (tile != null)
			{
				this.UpdateTile();
			}
		}

		public static TaskCategory GetByName(string categoryName)
		{
			// Looks up through the name index; if several categories share a name the first match
			// is returned, and null when none match.
			var categories = SterlingService.Current.CurrentDatabase.Query<TaskCategory, string, int>("TaskCategory_Name").Where(k => k.Index == categoryName).Select(k => k.LazyValue.Value);
			if (categories.Any())
			{
				return categories.First();
			}

			return null;
		}

		#endregion Live tile logic
	}
}
