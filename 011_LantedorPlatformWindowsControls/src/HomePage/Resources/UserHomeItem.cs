using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Sentinel.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.HomePage.Resources
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Class use to encapsulate the folder created by the Task Editor, to be displayed in the HomeAgent.
    /// </summary>
    public class UserHomeItem : DependencyObject, IUserHomeItem
    {
        /// <summary>
        /// Dependency property used to set the Children.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register("Children", typeof(ObservableCollection<IUserHomeItem>), typeof(UserHomeItem));

        /// <summary>
        /// Gets or sets the list of children of type <see cref="UserHomeItem" /> inside the group.
        /// </summary>
        public ObservableCollection<IUserHomeItem> Children
        {
            get { return (ObservableCollection<IUserHomeItem>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the <see cref="IHomeItem"/>
        /// </summary>
        public HomeItemType HomeItemType { get; set; }

        /// <summary>
        /// Dependency property used to set the Icon for the treeview
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(UserHomeItem));

        /// <summary>
        /// Gets or sets the Icon of the item in the tree view
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Dependency property used to set the expanded state.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(UserHomeItem));

        /// <summary>
        /// Gets or sets whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Dependency property used to set the Name.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(UserHomeItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the guid of the item.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Dependency proeprty used when an item is selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(UserHomeItem));

        /// <summary>
        /// Gets or sets whether a user task is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the task creator parent
        /// </summary>
        public Guid Parent { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserHomeItem"/> class.
        /// </summary>
        /// <param name="folder">Parent of the Item</param>
        /// <param name="userTask">The user's task.</param>
        public UserHomeItem(Guid folder, IUserTask userTask)
        {
            Children = new ObservableCollection<IUserHomeItem>();
            Name = userTask.Name;
            Id = userTask.Guid;
            Parent = folder;
            HomeItemType = HomeItemType.UserTask; // will represent a child
            ITaskDescriptor taskDescriptor = TaskProvider.GetTaskDescriptor(userTask.TaskType, userTask.TaskSubType);
            if (taskDescriptor != null)
            {
                Icon = taskDescriptor.Thumbnail;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserHomeItem"/> class.
        /// </summary>
        /// <param name="folder">Parent of the Item</param>
        /// <param name="taskGroup">Task group regrouping different user tasks</param>
        public UserHomeItem(Guid folder, IFolderItem taskGroup) : this(taskGroup, new List<UserHomeItem>()) // empty group of children
        {
            Parent = folder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserHomeItem"/> class.
        /// </summary>
        /// <param name="taskGroup">Task group regrouping different user tasks</param>
        /// <param name="children">Child of the taskGroup item</param>
        public UserHomeItem(IFolderItem taskGroup, List<UserHomeItem> children)
        {
            Children = new ObservableCollection<IUserHomeItem>(children);
            Children.ForEach(item => { item.Parent = taskGroup.Guid; });
            Name = taskGroup.Name;
            Id = taskGroup.Guid;
            HomeItemType = HomeItemType.UserFolder;
            Icon = ImageProvider.GetImageSource(Images.LargeImage.Folder_24x24);
        }

        /// <summary>
        /// Create a root folder to be use to be displayed in the treeview
        /// </summary>
        /// <returns>An object of type <see cref="UserHomeItem"/></returns>
        public static UserHomeItem CreateRoot()
        {
            return new UserHomeItem(TLanguage.GetString(4174), Guid.Empty, ImageProvider.GetImageSource(Images.LargeImage.Folder_24x24));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserHomeItem" /> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="icon">The icon of the item.</param>
        /// <param name="guid">Guid of the folder</param>
        private UserHomeItem(string name, Guid guid, ImageSource icon)
        {
            Children = new ObservableCollection<IUserHomeItem>();
            HomeItemType = HomeItemType.UserFolder;
            Name = name;
            Icon = icon;
            Id = guid;
        }
    }
}
