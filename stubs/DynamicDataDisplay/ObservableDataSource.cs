// Stand-in for the DynamicDataDisplay chart library's ObservableDataSource<T>, which no package
// registry serves. IF600Window only declares one and calls nothing on it, so this is empty.
namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public class ObservableDataSource<T>
    {
    }
}
