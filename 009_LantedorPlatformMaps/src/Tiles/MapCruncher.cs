/*
 * Cuts a source bitmap into 256-pixel PNG tiles for zoom levels 1 up to a maximum, and records in
 * a status file the last level up to which every tile was written. One Initialize overload takes a
 * ready bitmap and rotates and crops it at once. The other loads a file into a background
 * provider, and Start later asks that provider for the bitmap. Start skips the work when the
 * status already shows the maximum level, lowers the maximum until an estimated memory cost fits,
 * then fills one shared priority queue with a tile action per tile and a status action after each
 * level. Worker threads drain that queue in parallel while counters and stopwatches feed the
 * progress and remaining-time figures, and Stop cancels them through a shared token source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;

namespace Lantedor.Platform.Maps.Tiles
{
	/// <summary>
	/// Cruncher that takes a whole map in picture format and transforms it in a custom tile format.
	/// </summary>
	public sealed class MapCruncher : IDisposable
	{
		/// <summary>
		/// Number of seconds before a <see cref="ProgressChanged"/> event is fired.
		/// </summary>
		private const int ProgressChangeThreshold = 30;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogger m_logger;

		#region Public Fields

		/// <summary>
		/// The name of the file containing the status of map generation.
		/// </summary>
		public const string StatusFileName = "status.xml";

		#endregion Public Fields

		#region Constructors

		public MapCruncher()
		{
			// Each instance gets its own logger, which Dispose releases.
			m_logger = GlobalLogManager.CreateInstanceLogger(this);
			m_logger.TraceInformation("Creating MapCruncher.");
		}

		#endregion Constructors

		#region Public Events

		/// <summary>
		/// Fires when the crunching is completed.
		/// </summary>
		public event EventHandler Completed;

		/// <summary>
		/// Fires when the crunching progress changes.
		/// </summary>
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		/// <summary>
		/// Fires when the crunching start.
		/// </summary>
		public event EventHandler Started;

		#endregion Public Events

		#region Public properties

		/// <summary>
		/// Identifier of the map.
		/// </summary>
		public Guid MapId
		{
			get { return m_mapId; }
		}

		/// <summary>
		/// Number of images that have been processed.
		/// </summary>
		public int ProcessedImagesCount
		{
			get
			{
				return m_processedImagesCount;
			}
		}

		/// <summary>
		/// Time remaining before the end of processing.
		/// </summary>
		public TimeSpan RemainingTime
		{
			get
			{
				return m_remainingTime;
			}
		}

		/// <summary>
		/// Thumbnail of the file.
		/// </summary>
		public BitmapSource Thumbnail
		{
			get
			{
				return m_fullImage;
			}
		}

		/// <summary>
		/// Number of images to be included in the batch that is about to be executed.
		/// </summary>
		public int TotalImageCount
		{
			get { return m_totalImageCount; }
		}

		#endregion Public properties

		#region Public Methods

		/// <summary>
		/// Calculate the current rendering coordinates for the specified level.
		/// </summary>
		/// <param name="level">The zoom level.</param>
		/// <param name="resolutionBase">The top left X/Y of the resolution base.</param>
		/// <returns>The top left X/Y coordinates used to crunch the map at the specified level.</returns>
		public Point CalculateRenderingResolution(int level, Point resolutionBase)
		{
			Point output = new Point();

			// Scales the 256-pixel side of the level-0 square by 2^level and by the base fraction.
			// For a 2000x1000 image the base is (1, 0.5), so at level 2 the picture is drawn 1024
			// by 512 pixels.
			output.X = (int)Math.Round(256 * resolutionBase.X * Math.Pow(2, level));
			output.Y = (int)Math.Round(256 * resolutionBase.Y * Math.Pow(2, level));

			m_logger.TracePerformance("CalculateRenderingResolution: rendering resolution is {0}x{1}", output.X, output.Y);

			return output;
		}

		/// <summary>
		/// Calculate the rendering offsets to use when crunching map tiles.
		/// </summary>
		/// <param name="level">The zoom level.</param>
		/// <param name="squaringBase">The top left X/Y of the squaring base.</param>
		/// <returns>The top left X/Y coordinates to use to offset map tiles.</returns>
		public Point CalculateRenderingSquaringOffset(int level, Point squaringBase)
		{
			Point output = new Point();

			// Truncates rather than rounds. In the same 2000x1000 example the squaring base is (0,
			// 64), so at level 2 every tile is shifted down by 256 pixels, which centres the
			// 512-pixel-high picture in the 1024-pixel square.
			output.X = (int)(squaringBase.X * Math.Pow(2, level));
			output.Y = (int)(squaringBase.Y * Math.Pow(2, level));

			m_logger.TracePerformance("CalculateRenderingSquaringOffset: rendering squaring offset is {0}x{1}", output.X, output.Y);

			return output;
		}

		/// <summary>
		/// Calculate the coordinates of the top left point of the resolution base in relative proportions.
		/// </summary>
		/// <param name="width">The width of the source image</param>
		/// <param name="height">The height of the source image.</param>
		/// <returns>The top left X/Y of the resolution base in relative proportions.</returns>
		public Point CalculateResolutionBaseCoordinates(double width, double height)
		{
			// The longer side stays 1.0 and the shorter side becomes its share of it; a square
			// image keeps (1, 1).
			Point resolutionBase = new Point(1.0, 1.0);
			if (width > height)
			{
				resolutionBase.Y = height / width;
			}
			else if (width < height)
			{
				resolutionBase.X = width / height;
			}

			m_logger.TracePerformance("CalculateResolutionBaseCoordinates: resolution base is {0}x{1}", resolutionBase.X, resolutionBase.Y);

			return resolutionBase;
		}

		/// <summary>
		/// Calculate the coordinates of the top left point of the squaring base in relative proportions.
		/// </summary>
		/// <param name="width">The width of the source image</param>
		/// <param name="height">The height of the source image.</param>
		/// <returns>The top left X/Y of the squaring base in relative proportions.</returns>
		public Point CalculateSquaringBaseCoordinates(double width, double height)
		{
			Point squaringBase = new Point(0.0, 0.0);
			if (width > height)
			{
				// Half of what the short side lacks, measured in pixels of a 256-pixel level-0
				// square: 0.5 * (2000 - 1000) * 256 / 2000 = 64.
				squaringBase.Y = (0.5 * (width - height) * 256) / width;
			}
			else if (width < height)
			{
				squaringBase.X = (0.5 * (height - width) * 256) / height;
			}

			m_logger.TracePerformance("CalculateSquaringBaseCoordinates: squaring base is {0}x{1}", squaringBase.X, squaringBase.Y);

			return squaringBase;
		}

		/// <summary>
		/// Checks to see if all the tiles for this map are present in the storage.
		/// </summary>
		/// <remarks>
		/// To check if the map is complete, we need to verify the status file and compare the latest version with what we have.
		/// </remarks>
		/// <returns>true if the map is completely generated.</returns>
		public bool CheckAllTilesLoaded()
		{
			bool allLoaded = false; ;

			m_logger.TraceInformation("Checking if all tiles are loaded.");
			// The status is read from storage on every call; it is not cached.
			MapStatusXml status = MapsHelper.GetMapStatus(m_storage, m_mapId);
			if (status != null)
			{
				m_logger.TraceInformation("MapStatus indicates level completed {0}", status.LevelCompleted);
				// Only an exact match with the configured maximum counts as complete; no status
				// file, or a status holding any other level, gives false.
				allLoaded = status.LevelCompleted == m_maxZoomLevel;
			}
			return allLoaded;
		}

		/// <summary>
		/// Gets the image count.
		/// </summary>
		/// <param name="maxZoomLevel">The max zoom level.</param>
		/// <returns></returns>
		public int GetImageCount(int maxZoomLevel)
		{
			double output = 0;
			// Sums 4^i tiles for levels 1 through maxZoomLevel, without level 0. A maxZoomLevel of
			// 3 gives 4 + 16 + 64 = 84, and zero or less gives 0. Only tile images are counted,
			// not the status actions queued after each level.
			for (int i = 1; i < maxZoomLevel + 1; i++)
			{
				double value = Math.Pow(2, 2 * i);
				output += value;
			}

			m_logger.TracePerformance("GetImageCount: zoom lever={0} --> Count={1}", maxZoomLevel, output);

			return (int)output;
		}

		/// <summary>
		/// Initializes the MapCruncher to crunch maps previously added in Bing map cache.
		/// </summary>
		/// <param name="fullImage">The snapshot of the background image to crunch.</param>
		/// <param name="storage">Where the tiles will be saved.</param>
		/// <param name="mapId">Id of the map to be crunched.</param>
		/// <param name="version">Version of the map to be crunched.</param>
		/// <param name="maxZoomLevel">The max zoom level.</param>
		/// <param name="cropBox">The crop box to be applied on the image</param>
		/// <Param name="dpi">Thumbnails and tile image resolution. Performances and quality is directly proportional with this DPI. Preffer using 256 or 512.</Param>
		/// <param name="rotation">Rotation to apply on the map.</param>
		/// <param name="saveThumbnail">If set to true, the cruncher will save the map's thumbnail to the map storage </param>
		public void Initialize(BitmapSource fullImage, ITilesStorage storage, Guid mapId, Guid version, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail)
		{
			// Set before the private Initialize so that RotateImage and CropImage below work on
			// this bitmap.
			m_fullImage = fullImage;

			// No task scheduler is passed, so ExecuteQueue uses Parallel.For for maps set up this
			// way.
			Initialize(storage, null, mapId, version, maxZoomLevel, cropBox, dpi, rotation, saveThumbnail);

			// Rotation runs before cropping, so the crop fractions apply to the rotated bitmap.
			RotateImage();
			CropImage();
		}

		/// <summary>
		/// Initializes the MapCruncher.
		/// </summary>
		/// <param name="provider">The maps background provider.</param>
		/// <param name="storage">Where the tiles will be saved.</param>
		/// <param name="taskScheduler">The scheduler to use when spreading tiles crunch to cores.</param>
		/// <param name="mapId">Id of the map to be crunched.</param>
		/// <param name="version">Version of the map to be crunched.</param>
		/// <param name="fileKey">The key of the map file in the storage.</param>
		/// <param name="maxZoomLevel">The max zoom level.</param>
		/// <param name="cropBox">The crop box to be applied on the image.</param>
		/// <Param name="dpi">Thumbnails and tile image resolution. Performances and quality is directly proportional with this DPI. Preffer using 256 or 512.</Param>
		/// <param name="rotation">Rotation to apply on the map.</param>
		/// <param name="saveThumbnail">If set to true, the cruncher will save the map's thumbnail to the map storage </param>
		public void Initialize(IMapBackgroundProvider provider, ITilesStorage storage, TaskScheduler taskScheduler, Guid mapId, Guid version, string fileKey, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail)
		{
			// The provider is kept for Start, which renders the bitmap from it only when no bitmap
			// was supplied.
			m_provider = provider;
			Initialize(storage, taskScheduler, mapId, version, maxZoomLevel, cropBox, dpi, rotation, saveThumbnail);

			// The storage turns the key into a local path. BeginLoadFile followed at once by
			// EndLoadFile loads the file synchronously. A missing file is only logged.
			var filePath = storage.GetFileAccess(fileKey);
			if (File.Exists(filePath))
			{
				var handle = provider.BeginLoadFile(filePath, null, null);
				provider.EndLoadFile(handle);
			}
			else
			{
				m_logger.TraceError("MapCruncher: Initialize filepath doesn't exist ({0})", filePath);
			}
		}

		/// <summary>
		/// Saves the thumbnail.
		/// </summary>
		public void SaveThumbnail()
		{
			m_logger.TraceInformation("Saving Thumbnail");
			if (m_fullImage != null)
			{
				// Encodes the current full image, which by now has already been rotated and
				// cropped.
				var encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(m_fullImage));
				try
				{
					// The thumbnail goes to "<map id as 32 hex digits>/thumbnail.png", the same
					// folder the tiles are written to.
					var statusFile = Path.Combine(m_mapId.ToString("N"), "thumbnail.png");
					using (var filestream = m_storage.GetStream(statusFile, FileAccess.Write))
					{
						encoder.Save(filestream);
					}
				}
				catch (IOException e)
				{
					// Only IOException is caught; any other failure reaches the caller.
					m_logger.TraceError(e);
				}
			}
		}

		/// <summary>
		/// Start the crunch process.
		/// </summary>
		/// <param name="force">True to force re-generation of tiles even if they already exist.</param>
		public Task<bool> Start(bool force = false)
		{
			var cropped = false;

			m_logger.TraceInformation("Starting");
			// With force set, this check is skipped. RenderLevel still leaves out levels the
			// status file reports as done, and GenerateTileAction still skips tile files that
			// already exist.
			if (!force && CheckAllTilesLoaded())
			{
				m_logger.TraceInformation("MapCruncher: Map already crunched");
				// Both events are raised in order on the caller's thread, so listeners see a
				// normal start and end even though nothing was rendered.
				OnStarted();
				OnCompleted();
				return Task.FromResult(true);
			}

			m_logger.TraceInformation("Not all tiles are available.");

			// The bitmap is produced here only for the provider overload. The other overload
			// already set it in Initialize.
			if (m_fullImage == null && m_provider != null)
			{
				var dpi = m_dpi;
				var hdc = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
				if (hdc != null)
				{
					if (hdc.DpiX != 96f || hdc.DpiY != 96f)
					{
						// We don't want to get something else than 96 dpi because it will throw an exception.
						dpi = 0;
					}
				}
				// Renders page 1 synchronously by pairing BeginGenerateImage with
				// EndGenerateImage.
				var handle = m_provider.BeginGenerateImage(new DocumentPage(1), dpi, null, null, null);
				m_fullImage = m_provider.EndGenerateImage(handle);
				// The non-short-circuit | makes both RotateImage and CropImage run even when the
				// first returns true. The result is true when either of them changed the bitmap.
				if (cropped | RotateImage() | CropImage())
				{
					// Flattens the transformed bitmap before tiles are drawn from it.
					ReplaceAfterTransform();
				}
			}

			if (m_fullImage == null)
			{
				// Returns null rather than a task, and without raising Started, so callers must
				// check the result before awaiting it.
				return null;
			}

			if (m_saveThumbnail)
			{
				SaveThumbnail();
			}

			// The counters are reset on every run, so progress starts again from zero after a Stop
			// and a new Start.
			m_totalImageCount = GetImageCount(m_maxZoomLevel);
			m_processedImagesCount = 0;
			m_lastProgress = 0;
			m_lastStatusAction = null;

			// Items that a stopped run left in the shared queue are dropped, so they neither run
			// again beside this run's items nor come out ahead of the memory test's action.
			lock (m_crunchQueue)
			{
				while (!m_crunchQueue.IsEmpty())
				{
					m_crunchQueue.Dequeue();
				}
			}

			//Coordinate represent the upper left corner of the square section to be kept from the base image. 
			Point resolutionBase = CalculateResolutionBaseCoordinates(m_fullImage.PixelWidth, m_fullImage.PixelHeight);

			//Offset  is the amount of pixels to move every tiles by, so that we can crunch a non square background map into a square map.
			Point squaringBase = CalculateSquaringBaseCoordinates(m_fullImage.PixelWidth, m_fullImage.PixelHeight);

			// Started is raised before the queue is built.
			OnStarted();

			//calculate effective max zoom level
			int maxRenderedZoomLevel = m_maxZoomLevel;
			// Lowers the maximum one level at a time until CanRenderLevel accepts it. A level
			// already recorded as completed is accepted without a memory test.
			for (; !CanRenderLevel(maxRenderedZoomLevel); maxRenderedZoomLevel--) ;

			for (int i = 1; i < maxRenderedZoomLevel + 1; i++)
			{
				// All levels are queued before any work starts. Tiles of levels below 5 get
				// Standard priority and are drained before the Low ones.
				RenderLevel(i, m_crunchQueue, resolutionBase, squaringBase, m_fullImage);
			}

			// The returned task finishes when the queue has been drained or the run cancelled.
			return StartCrunchingTasks(m_crunchQueue);
		}

		/// <summary>
		/// Re-encodes the rotated or cropped bitmap as PNG into memory and decodes it into a new
		/// frozen BitmapImage. Tiles are then drawn from one decoded bitmap instead of a chain of
		/// transform objects over the provider's image.
		/// </summary>
		private void ReplaceAfterTransform()
		{
			if (m_fullImage != null)
			{
				try
				{
					Stream stream = new MemoryStream();

					var encoder = new PngBitmapEncoder();
					encoder.Frames.Add(BitmapFrame.Create(m_fullImage));
					encoder.Save(stream);
					stream.Position = 0;

					var clone = new BitmapImage();
					clone.BeginInit();
					// OnLoad decodes every pixel during EndInit, so the image no longer depends on
					// the stream afterwards.
					clone.CacheOption = BitmapCacheOption.OnLoad;
					clone.StreamSource = stream;
					clone.EndInit();
					// Freezing lets the worker threads that render tiles read the image.
					clone.Freeze();

					m_fullImage = clone;
				}
				catch (Exception e)
				{
					// The error is written to the console and rethrown, so it reaches the caller
					// of Start.
					Console.WriteLine(e);
					throw;
				}
			}
		}

		/// <summary>
		/// Determines whether level can be rendered. 
		/// </summary>
		/// <param name="level">The level.</param>
		/// <remarks>
		/// Verifies available memory.
		/// </remarks>
		public bool CanRenderLevel(int level)
		{
			// We do not want to commit crunching the map if we are at max level already (level beyond which we do not need to continue rendering because background is uniformely colored in this area)
			MapStatusXml status = MapsHelper.GetMapStatus(m_storage, m_mapId);
			// A level already recorded as completed needs no new rendering, so it passes without
			// the memory test.
			if (status != null && level <= status.LevelCompleted)
			{
				return true;
			}

			bool canCrunch = true;

			//validate with first tile to see if render can continue.
			double levelToRender = Math.Pow(2, level);

			// The true argument forces a collection before reading, so the difference between the
			// two readings reflects what building one tile action keeps alive.
			long beforeTest = GC.GetTotalMemory(true);

			var actionToExec = new GenerateTileAction(m_fullImage, m_storage, "", level, 0, 0, new Point(), new Point());
			// The test action is pushed into the shared queue and removed right after. Dequeue
			// returns the highest-priority item, so this expects the queue to hold nothing else,
			// as is the case when Start runs this check before RenderLevel.
			m_crunchQueue.Enqueue(QueuePriorities.Low, actionToExec);

			long afterTest = GC.GetTotalMemory(true);

			// We do not want to have this queue item executed.
			m_crunchQueue.Dequeue();

			// Multiplies the per-tile growth by the level's tile count, (2^level)^2. A growth of
			// 2,000 bytes at level 10 gives 2,000 * 1,048,576, about 2.1e9 bytes, which is then
			// compared with GetAvailableMemory.
			double estimatedConsumption = Math.Abs(afterTest - beforeTest) * (levelToRender * levelToRender);
			if (GetAvailableMemory() < estimatedConsumption)
			{
				canCrunch = false;
			}
			return canCrunch;
		}

		/// <summary>
		/// Stops all cruncher threads gracefully.
		/// </summary>
		public void Stop()
		{
			m_logger.TraceInformation("MapCruncher: Stopping all cruncher thread");
			if (m_cancellationToken != null)
			{
				// Cancelling makes the workers stop before their next item, and makes in-flight
				// tile actions return before writing. The source is then dropped, so a second Stop
				// does nothing until StartCrunchingTasks creates a new one.
				m_cancellationToken.Cancel();
				m_cancellationToken = null;
			}
			m_logger.TraceInformation("MapCruncher: Stopped all cruncher thread");
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Keeps the finalizer from running again for an object that is already disposed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~MapCruncher()
		{
			// The finalizer path also calls Stop and disposes the logger.
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			// The m_isDisposed flag turns repeated calls into no-ops.
			if (!m_isDisposed)
			{
				Stop();

				m_provider = null;

				m_isDisposed = true;

				if (m_logger != null)
				{
					m_logger.Dispose();
				}
			}
		}

		private void OnCompleted()
		{
			m_logger.TraceInformation("MapCruncher: crunch completed");

			// Ends the timing that feeds the remaining-time estimate.
			m_processingTimeStopWatch.Stop();
			m_remainingTime = TimeSpan.Zero;

			// Raised on the worker task that drained the queue, or on the caller's thread when
			// Start found the map already complete.
			if (Completed != null)
				Completed(this, EventArgs.Empty);
		}

		private void OnProgressChanged()
		{
			// Remaining time is the unprocessed share times the elapsed time. With 84 items, 21
			// done and 10 s elapsed: 63 / 21 * 10 s = 30 s, and progress is 25. ExecuteQueue
			// counts an item before calling this, so the divisor is at least 1.
			m_remainingTime = new TimeSpan((long)((m_totalImageCount - m_processedImagesCount) / (double)(m_processedImagesCount) * (m_processingTimeStopWatch.Elapsed.Ticks)));
			int progress = (int)(((double)m_processedImagesCount / (double)m_totalImageCount) * 100);
			// The event is raised when the whole percentage changes, or when more than 30 seconds
			// have passed since the last one. It runs on whichever worker finished the item.
			if (progress != m_lastProgress || m_lastProgressWatch.Elapsed.TotalSeconds > ProgressChangeThreshold)
			{
				if (ProgressChanged != null)
				{
					ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
				}
				m_logger.TracePerformance("MapCrunch progress: " + progress);
				m_lastProgress = progress;
				m_lastProgressWatch.Restart();
			}
		}

		private void OnStarted()
		{
			m_logger.TraceInformation("MapCruncher: crunch started");

			// Times the gap between progress events; OnProgressChanged restarts it after each
			// event.
			m_lastProgressWatch.Start();

			if (Started != null)
				Started(this, EventArgs.Empty);
		}

		private long GetAvailableMemory()
		{
			// Reports the physical memory still available in bytes, which CanRenderLevel compares
			// with its estimate.
			return (long)new Microsoft.VisualBasic.Devices.ComputerInfo().AvailablePhysicalMemory;
		}

		private static string GetTileName(int tileX, int tileY, int level)
		{
			StringBuilder sb = new StringBuilder();
			// Builds one digit per level, from the highest bit down: the x bit adds 1 and the y
			// bit adds 2. For x=3, y=1, level 2: bit 2 gives '1', bit 1 gives '3', so the name is
			// "13".
			for (int i = level; i > 0; i--)
			{
				char digit = '0';
				int mask = 1 << (i - 1);
				if ((tileX & mask) != 0)
				{
					digit++;
				}
				if ((tileY & mask) != 0)
				{
					digit++;
					digit++;
				}
				sb.Append(digit);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Crops the image.
		/// </summary>
		private bool CropImage()
		{
			if (m_fullImage == null)
			{
				return false;
			}

			try
			{
				// Avoid cropping if the entire map is considered to be the social area.
				if (m_cropBox.Top < 0 || m_cropBox.Bottom > 1 || m_cropBox.Left < 0 || m_cropBox.Right > 1 ||
					double.IsInfinity(m_cropBox.Top) || double.IsInfinity(m_cropBox.Bottom) || double.IsInfinity(m_cropBox.Left) || double.IsInfinity(m_cropBox.Right) ||
					double.IsNaN(m_cropBox.Top) || double.IsNaN(m_cropBox.Bottom) || double.IsNaN(m_cropBox.Left) || double.IsNaN(m_cropBox.Right))
				{
					return false;
				}
				else if (Math.Abs(m_cropBox.Top) < double.Epsilon &&
						Math.Abs(m_cropBox.Bottom) < double.Epsilon &&
						Math.Abs(m_cropBox.Left) < double.Epsilon &&
						Math.Abs(m_cropBox.Right) < double.Epsilon
						)
				{
					// An all-zero box means no crop was requested, so the bitmap is left as it is.
					return false;
				}

				// The box holds fractions of the image. Left and Top give the corner, and Right
				// and Bottom give the far edges, not margins. With Left 0.1 and Right 0.6 on a
				// 1000-pixel width, the crop starts at x 100 and is 500 pixels wide.
				var x = m_cropBox.Left * m_fullImage.PixelWidth;
				var y = m_cropBox.Top * m_fullImage.PixelHeight;
				var width = Math.Abs(m_cropBox.Right - m_cropBox.Left) * m_fullImage.PixelWidth;
				var height = Math.Abs(m_cropBox.Bottom - m_cropBox.Top) * m_fullImage.PixelHeight;

				// The casts truncate to whole pixels. The result is frozen so worker threads can
				// read it.
				m_fullImage = new CroppedBitmap(m_fullImage, new Int32Rect((int)x, (int)y, (int)width, (int)height));
				m_fullImage.Freeze();
			}
			catch (Exception ex)
			{
				// Only the message is logged, and the bitmap keeps its previous value.
				m_logger.TraceError("MapCruncher: Exception while cropping image : " + ex.Message);
			}

			// Returns true even after a caught exception, so Start then re-encodes the image.
			return true;
		}

		/// <summary>
		/// Drains the queue with parallel workers and returns false if any item failed or any
		/// worker threw.
		/// </summary>
		private bool ExecuteQueue(PriorityQueue<CruncherTask> queue, CancellationToken token)
		{
			var errorOccured = false;

            Action pFunc = () =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        bool lastIteration;
                        CruncherTask item = null;
                        // Locking the queue makes the Count check and the Dequeue one step, so two
                        // workers cannot both claim the last item.
                        lock (queue)
                        {
                            var count = queue.Count;
                            // True when this worker takes the final item or finds the queue empty,
                            // which ends its loop after this pass.
                            lastIteration = count <= 1;
                            if (count > 0)
                            {
                                // PriorityQueue.Dequeue returns object, hence the cast.
                                item = (CruncherTask)queue.Dequeue();
                                // Items are counted when taken, before they run, and status
                                // actions are counted along with tiles.
                                m_processedImagesCount++;
                            }
                        }
                        if (item != null && !token.IsCancellationRequested)
                        {
                            // A failed item sets the shared flag but does not stop the other
                            // workers.
                            if (!item.Execute(token))
                            {
                                errorOccured = true;
                            }
                            OnProgressChanged();
                        }

                        if (lastIteration)
                        {
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception ends only this worker; the others keep draining.
                    errorOccured = true;
                    Console.WriteLine(e.Message);
                }
            };

			var processorCount = Environment.ProcessorCount;
            if (m_taskScheduler != null)
			{
				var tasks = new List<Task>();
				// Starts one drain loop per processor on the given scheduler.
				for (var i = 0; i < processorCount; i++)
				{
					var t = Task.Factory.StartNew(pFunc, token, TaskCreationOptions.AttachedToParent, m_taskScheduler);
					tasks.Add(t);
				}

				// Blocks the task started by StartCrunchingTasks until every worker has left its
				// loop.
				Task.WaitAll(tasks.ToArray());
			}
			else
			{
				Action<int, ParallelLoopState> action = (i, p) => { pFunc.Invoke(); };
				ParallelOptions options = new ParallelOptions
				{
					CancellationToken = token,
					MaxDegreeOfParallelism = processorCount
				};
				// Runs one drain loop per queued item, at most processorCount at once. Once the
				// queue is empty, each later iteration leaves on its first pass.
				Parallel.For(0, queue.Count, options, action);
			}

			// Cancelled items return true, so a cancelled run reports no error unless something
			// else failed.
			return !errorOccured;
		}

		/// <summary>
		/// Only copies the settings; the bitmap is handled by the public overloads.
		/// </summary>
		private void Initialize(ITilesStorage storage, TaskScheduler taskScheduler, Guid mapId, Guid version, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail)
		{
			m_storage = storage;
            m_taskScheduler = taskScheduler;
            m_mapId = mapId;
			m_version = version;
			m_maxZoomLevel = maxZoomLevel;
			m_cropBox = cropBox;
			m_dpi = dpi;
			m_rotation = rotation;
			m_saveThumbnail = saveThumbnail;
		}

		private void RenderLevel(int level, PriorityQueue<CruncherTask> queue, Point resolutionBase, Point squaringBase, BitmapSource fullSnapshot)
		{
			m_logger.TraceInformation("Rendering level {0} for map {1}", level, m_mapId);

			// The number of tiles per side: a level-3 square is 8 by 8 tiles.
			var tiles = Math.Pow(2, level);
			string mapDirectory = m_mapId.ToString("N");

			Point resolution = CalculateRenderingResolution(level, resolutionBase);
			Point squaringOffset = CalculateRenderingSquaringOffset(level, squaringBase);

			// Fetch the map current status
			var status = MapsHelper.GetMapStatus(m_storage, m_mapId);

			// Levels the status file records as completed are not queued again.
			if (status == null || status.LevelCompleted < level)
			{
				var priority = level < 5 ? QueuePriorities.Standard : QueuePriorities.Low;
				var statusAction = new UpdateStatusAction(m_mapId, m_version, level, m_storage, (int)(tiles * tiles), m_lastStatusAction);

				for (int y = 0; y < tiles; y++)
				{
					for (int x = 0; x < tiles; x++)
					{
						// A tile at x=3, y=1 on level 2 is stored as "<map id>/13.png".
						string tileName = GetTileName(x, y, level);
						string fileName = string.Format("{0}.png", tileName);
						string filePath = Path.Combine(mapDirectory, fileName);

						m_logger.TracePerformance("  Generate action for '{0}' ", filePath);
                        queue.Enqueue(priority, new GenerateTileAction(fullSnapshot, m_storage, filePath, level, x, y, resolution, squaringOffset, statusAction));
					}
				}

				m_logger.TracePerformance("  Updating status for map {0} level {1}", m_mapId, level);
				// The status action is queued after the level's tiles and with the same priority,
				// and each priority is first in first out. It is therefore taken only after all of
				// those tiles have been taken, and it waits for those still running on other
				// workers.
				queue.Enqueue(priority, statusAction);
				m_lastStatusAction = statusAction;
			}
			else
			{
				m_logger.TraceInformation("Level {0} already exists for map {1}", level, m_mapId);
			}
		}

		/// <summary>
		/// Rotates the image.
		/// </summary>
		private bool RotateImage()
		{
			// Any non-zero angle, in degrees, wraps the bitmap in a frozen TransformedBitmap. The
			// return value tells Start whether the image changed.
			if (m_rotation != 0)
			{
				m_fullImage = new TransformedBitmap(m_fullImage, new RotateTransform(m_rotation));
				m_fullImage.Freeze();
				return true;
			}

			return false;
		}

		private Task<bool> StartCrunchingTasks(PriorityQueue<CruncherTask> queue)
		{
            // A new token source is made for each run, and Stop cancels the current one.
            m_cancellationToken = new CancellationTokenSource();

			Func<bool> startCrunch = () =>
			{
				m_processingTimeStopWatch.Start();
				bool retVal = ExecuteQueue(queue, m_cancellationToken.Token);
				GC.Collect(2, GCCollectionMode.Forced);
				if (retVal)
				{
					// Completed is raised only when every item succeeded; a failed run returns
					// false without raising it.
					OnCompleted();
				}
				return retVal;
			};

            // Runs on the default scheduler. The token keeps the task from starting if
            // cancellation was already requested.
            return Task.Factory.StartNew(startCrunch, m_cancellationToken.Token);
		}



		#endregion Private Methods

		#region Private Fields

        private readonly Stopwatch m_lastProgressWatch = new Stopwatch();
        /// <summary>
        /// Started but never reset, so the elapsed time carries over between runs into the
        /// remaining-time estimate.
        /// </summary>
        private readonly Stopwatch m_processingTimeStopWatch = new Stopwatch();
        /// <summary>
        /// Shared by CanRenderLevel, RenderLevel and ExecuteQueue for every run of this instance.
        /// </summary>
        private readonly PriorityQueue<CruncherTask> m_crunchQueue = new PriorityQueue<CruncherTask>();

        private Thickness m_cropBox;
		private BitmapSource m_fullImage;
		private bool m_isDisposed;
		private int m_lastProgress;
		private Guid m_mapId;
		private Guid m_version;
		private int m_maxZoomLevel = 0;
		private int m_processedImagesCount;
		private IMapBackgroundProvider m_provider;
        private double m_rotation;
		private bool m_saveThumbnail;
        private TaskScheduler m_taskScheduler;
        private CancellationTokenSource m_cancellationToken;
        /// <summary>
        /// The status action of the last level queued in this run; the next level's status action waits for it.
        /// </summary>
        private UpdateStatusAction m_lastStatusAction;
		private TimeSpan m_remainingTime = TimeSpan.Zero;
		private int m_totalImageCount;
		private ITilesStorage m_storage;
		/// <summary>
		/// Used only when the bitmap comes from the provider; Start passes 0 instead when the
		/// screen DPI is not 96.
		/// </summary>
		private int m_dpi = 512;

		#endregion Private Fields

		#region Public classes

		/// <summary>
		/// Unit of queued work. Execute returns false on failure and true on success or on
		/// cancellation.
		/// </summary>
		public abstract class CruncherTask
		{
			protected readonly ITilesStorage m_storage;
			#region Public methods
			public abstract bool Execute(CancellationToken token);
			#endregion Public Methods

			#region Protected Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="CruncherTask"/> class.
			/// </summary>
			/// <param name="storage">The storage.</param>
			protected CruncherTask(ITilesStorage storage)
			{
				m_storage = storage;
			}
			#endregion Protected Constructors
		}

		/// <summary>
		/// Task that takes the full size build of the map and chop off patide of it with a corresponding level and x and y.
		/// </summary>
		public sealed class GenerateTileAction : CruncherTask
		{
			private readonly string m_outputFilePath;
			private readonly int m_level;
			private readonly Point m_resolution;
			private readonly BitmapSource m_source;
			private readonly Point m_squaringOffset;
			private readonly int m_xTileIndex;
			private readonly int m_yTileIndex;
			private readonly UpdateStatusAction m_levelStatus;

			public GenerateTileAction(BitmapSource source, ITilesStorage storage, string outputFilePath, int level, int xTileIndex, int yTileIndex, Point resolution, Point squaringOffset, UpdateStatusAction levelStatus = null)
				: base(storage)
			{
				m_levelStatus = levelStatus;
				m_source = source;
				m_outputFilePath = outputFilePath;
				m_level = level;
				m_xTileIndex = xTileIndex;
				m_yTileIndex = yTileIndex;
				m_resolution = resolution;
				m_squaringOffset = squaringOffset;
			}

			public DrawingVisual CreateTileDrawing()
			{
				var drawingVisual = new DrawingVisual();
				var drawingContext = drawingVisual.RenderOpen();

				drawingContext.DrawRectangle(Brushes.Transparent, new Pen(), new Rect(0, 0, 256, 256));

				// All tile actions of a run share one source bitmap, so drawing from it is
				// serialised across workers.
				lock (m_source)
				{
					// The whole scaled picture is drawn so that this tile's window lands at the
					// origin. On level 2 with offset (0, 256), tile (1, 2) draws it at X -256, Y
					// -512 + 256 = -256.
					drawingContext.DrawImage(m_source, new Rect
					{
						X = -256 * m_xTileIndex + (int)m_squaringOffset.X,
						Y = -256 * m_yTileIndex + (int)m_squaringOffset.Y,
						Width = (int)m_resolution.X,
						Height = (int)m_resolution.Y,
					});
				}

				drawingContext.Close();
				return drawingVisual;
			}

			public override bool Execute(CancellationToken token)
			{
				var retVal = true;
				try
				{
					// Cancellation returns true, so it is not counted as an error.
					if (token.IsCancellationRequested)
					{
						return true;
					}

					// Existing tile files are kept, so a rerun only fills in the missing ones.
					if (!m_storage.Exists(m_outputFilePath))
					{
						var drawingVisual = CreateTileDrawing();

						// At 96 DPI, 256 device-independent units equal 256 pixels.
						var bmp = new RenderTargetBitmap(256, 256, 96d, 96d, PixelFormats.Default);
						bmp.Render(drawingVisual);

						// Low level bitmaps sometimes come out empty; render them once more.
						if (m_level <= 3 && IsBitmapEmpty(bmp))
						{
							Console.WriteLine("An empty first level bitmap has been detected. Try re-rendering it...");
							bmp.Render(drawingVisual);
						}

						bmp.Freeze();

						var bitmapFrame = BitmapFrame.Create(bmp);
                        bitmapFrame.Freeze();

                        var encoder = new PngBitmapEncoder();
						encoder.Frames.Add(bitmapFrame);

						// Checked again just before writing, so no file is opened once
						// cancellation has been requested.
						if (token.IsCancellationRequested)
						{
							return true;
						}
						try
						{
							using (var filestream = m_storage.GetStream(m_outputFilePath, FileAccess.Write))
							{
								encoder.Save(filestream);
							}
						}
						catch (IOException)
						{
							// An IO failure marks this action as failed; other exceptions are
							// caught below with the same result.
							retVal = false;
						}
					}
				}
				catch (Exception e)
				{
					retVal = false;
					Console.WriteLine(e);
				}
				finally
				{
					// A tile skipped by cancellation is not written either, so it too keeps its
					// level from being recorded.
					m_levelStatus?.OnTileEnded(retVal && !token.IsCancellationRequested);
				}
				return retVal;
			}

			public override string ToString()
			{
				return string.Format("{0} : X:{1} / Y:{2}", GetType().Name, m_xTileIndex, m_yTileIndex);
			}

			/// <summary>
			/// Determines if a bitmap is completely empty (all pixels are transparent).
			/// </summary>
			private bool IsBitmapEmpty(BitmapSource source)
			{
				// Calculate how many bytes the image use
				int stride = source.PixelWidth * (source.Format.BitsPerPixel + 7) / 8;
				int bufferSize = stride * source.PixelHeight;
				bool isEmpty = true;

				// Copy the pixels of the image to a buffer
				byte[] buffer = new byte[bufferSize];
				// Copies the whole image into the buffer, row by row.
				source.CopyPixels(buffer, stride, 0);

				// Identify transparency
				foreach (byte pixel in buffer)
				{
					// Any non-zero byte means something was drawn; a fully transparent pixel with
					// zero colour is all zero bytes.
					if (pixel != 0)
					{
						isEmpty = false;
						break;
					}
				}

				return isEmpty;
			}
		}

		public sealed class UpdateStatusAction : CruncherTask
		{
			/// <summary>
			/// Static, so every status action shares it and no two workers write the status file at
			/// the same time.
			/// </summary>
			private static readonly object s_lock = new object();
			private readonly int m_level;
			private readonly Guid m_mapId;
			private readonly Guid m_version;
			private readonly CountdownEvent m_pendingTiles;
			private readonly UpdateStatusAction m_previousLevel;
			private readonly ManualResetEventSlim m_ended = new ManualResetEventSlim();
			private volatile bool m_allTilesWritten = true;
			private bool m_recorded;

			public UpdateStatusAction(Guid mapId, Guid version, int level, ITilesStorage storage, int tileCount = 0, UpdateStatusAction previousLevel = null)
				: base(storage)
			{
				m_mapId = mapId;
				m_version = version;
				m_level = level;
				m_pendingTiles = new CountdownEvent(tileCount);
				m_previousLevel = previousLevel;
			}

			/// <summary>
			/// Called by each tile action of this level when it ends.
			/// </summary>
			public void OnTileEnded(bool written)
			{
				if (!written)
				{
					m_allTilesWritten = false;
				}
				m_pendingTiles.Signal();
			}

			public override bool Execute(CancellationToken token)
			{
				try
				{
					// The level's tiles still running on other workers, and the level queued before
					// it, are waited for, so a level is recorded only once every tile up to it was
					// written. Cancelling ends the wait.
					WaitHandle.WaitAny(new[] { m_pendingTiles.WaitHandle, token.WaitHandle });
					if (m_previousLevel != null)
					{
						WaitHandle.WaitAny(new[] { m_previousLevel.m_ended.WaitHandle, token.WaitHandle });
					}

					if (token.IsCancellationRequested)
					{
						return true;
					}

					// A tile that was not written, or a level below that was not recorded, has already
					// failed the run; the status is left as it is, so a later run renders the level
					// again.
					if (!m_allTilesWritten || (m_previousLevel != null && !m_previousLevel.m_recorded))
					{
						return true;
					}

					lock (s_lock)
					{
						// A fresh record carrying only this level and version replaces whatever was
						// stored before.
						MapStatusXml status = new MapStatusXml();
						status.Version = m_version;
						status.LevelCompleted = m_level;

						// The save result becomes this action's success value.
						m_recorded = MapsHelper.SaveMapStatus(m_storage, m_mapId, status);
						return m_recorded;
					}
				}
				finally
				{
					m_ended.Set();
				}
			}
		}
		#endregion
	}
}
