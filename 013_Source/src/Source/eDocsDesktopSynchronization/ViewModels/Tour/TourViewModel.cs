/*
 * Drives a three-slide tour dialog whose private ImageIndex starts at MinIndex and is stepped up
 * by NextCommand and down by BackCommand. Every change of ImageIndex runs Slide, which sets the
 * picture, the second button's caption and the back button's visibility for that slide. Slide
 * images are built from pack URIs and kept in a static cache shared by every instance. Stepping
 * past MaxIndex, or running CloseWindowCommand while still in range, closes the dialog and pushes
 * a ShowLoginMessage when ShowLoginWindow is true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
using static ZentaNor.Client.Presentation.Tools.ObservableExtensions;

namespace ZentaNor.SyncClient.ViewModels
{
    public class TourViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Slides are numbered 1 to 3, matching the keys of ImageUris; an index of 4 means the tour
        /// is finished.
        /// </summary>
        private const int MinIndex = 1;
        private const int MaxIndex = 3;

        private readonly IEventStream globalEvents;
        private int imageIndex;
        private BitmapSource image;
        private bool showBackButton;
        /// <summary>
        /// Static, so an image decoded once is reused by later tours; a key with no URI caches
        /// null.
        /// </summary>
        private static readonly ConcurrentDictionary<int, BitmapImage> ImageCache = new ConcurrentDictionary<int, BitmapImage>();
        private static readonly Dictionary<int, string> ImageUris = new Dictionary<int, string>
        {
            {1, "pack://application:,,,/ZentaNor;component/Images/Slides/ndSyncPage1.jpg"},
            {2, "pack://application:,,,/ZentaNor;component/Images/Slides/ndSyncPage2.jpg"},
            {3, "pack://application:,,,/ZentaNor;component/Images/Slides/ndSyncPage3.jpg"}
        };
        private string secondButtonContent;

        public TourViewModel(IEventStream globalEvents)
        {
            this.globalEvents = globalEvents;
            ShowLoginWindow = false;
            ImageIndex = MinIndex;
            NextCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => ImageIndex++);
            BackCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => ImageIndex--);
            CloseWindowCommand = ReactiveCommand.Create();
            // The filter lets the close command act only while a slide is showing; once the index
            // passes MaxIndex, Slide has already called CloseWindow.
            CloseWindowCommand
                .Where(_ => ImageIndex <= MaxIndex)
                .Subscribe(_ => CloseWindow());
            // WhenAnyValue emits the current value on subscription, so Slide runs once here for
            // slide 1 and again after every Next or Back.
            this.WhenAnyValue(vm => vm.ImageIndex)
                .Subscribe(_ => Slide());
        }

        public ReactiveCommand<object> BackCommand { get; set; }
        public ReactiveCommand<object> NextCommand { get; set; }
        public ReactiveCommand<object> CloseWindowCommand { get; set; }

        public string SecondButtonContent
        {
            get => secondButtonContent;
            set => this.RaiseAndSetIfChanged(ref secondButtonContent, value);
        }

        public bool ShowBackButton
        {
            get => showBackButton;
            set => this.RaiseAndSetIfChanged(ref showBackButton, value);
        }

        private int ImageIndex
        {
            get => imageIndex;
            set => this.RaiseAndSetIfChanged(ref imageIndex, value);
        }

        public BitmapSource Image
        {
            get => image;
            set => this.RaiseAndSetIfChanged(ref image, value);
        }

        /// <summary>
        /// Plain property without change notification; it is read only when the dialog closes.
        /// </summary>
        public bool ShowLoginWindow { get; set; }

        /// <summary>
        /// Example: Next on slide 2 sets index 3, so the caption becomes Finish; ShowBackButton is
        /// left as slide 2 set it (true); Next again gives 4, which closes the window.
        /// </summary>
        private void Slide()
        {
            if (ImageIndex == MinIndex)
            {
                ShowBackButton = false;
                SecondButtonContent = Resources.Next;
                Image = GetImage(ImageIndex);
                return;
            }
            if (ImageIndex > MinIndex && ImageIndex < MaxIndex)
            {
                ShowBackButton = true;
                SecondButtonContent = Resources.Next;
                Image = GetImage(ImageIndex);
                return;
            }
            if (ImageIndex == MaxIndex)
            {
                SecondButtonContent = Resources.Finish;
                Image = GetImage(ImageIndex);
                return;
            }
            if (ImageIndex > MaxIndex)
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// Closes the dialog first, then optionally asks for the login window through the global
        /// event stream.
        /// </summary>
        private void CloseWindow()
        {
            CloseDialogCommand.Execute(null);
            if (ShowLoginWindow)
            {
                globalEvents.Push(new ShowLoginMessage());
            }
        }

        private BitmapImage GetImage(int key)
        {
            // GetOrAdd keys on the slide index; an index missing from ImageUris yields and caches
            // null instead of throwing.
            return ImageCache.GetOrAdd(key, k => ImageUris.TryGetValue(k, out var val)
                ? new BitmapImage(new Uri(val))
                : null);
        }
    }
}
