/// <summary>
/// Supplies the statistics binding; every call returns a new logging-only instance.
/// </summary>
public class StatisticsBindingFactory
{
    public static IStatisticsBinding MakeBinding()
    {
        return new DummyStatisticsBinding();
    }
}
