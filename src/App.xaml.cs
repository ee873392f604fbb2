using System.Windows;

namespace BelnoVio
{
    public partial class App : Application
    {
    }
}
