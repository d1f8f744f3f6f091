using System.Windows;

namespace TORVARIA
{
    /// <summary>
    /// App.xaml 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
    }
}
