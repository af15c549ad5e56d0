using Newtonsoft.Json;

public class TestCloner
{
  /// <summary>A deep copy of the test, its sample included.</summary>
  public CompletedTests CloneTest(CompletedTests test)
  {
    return JsonConvert.DeserializeObject<CompletedTests>(JsonConvert.SerializeObject(test));
  }
}
