using System.Windows;

namespace PASSOS {
	public partial class App : Application {
	}
}
