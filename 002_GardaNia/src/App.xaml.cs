using System.Windows;

namespace GardaNia;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
