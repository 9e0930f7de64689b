/*
 * Checks that two unrelated BaseSystem subclasses, once constructed, expose one shared non-null
 * Transform instance.
 */
using GeoUtility.GeoSystem.Base;
using Xunit;

public class BaseSystemTests
{
  private class FirstSystem : BaseSystem { }

  private class SecondSystem : BaseSystem { }

  [Fact]
  public void EveryCoordinateTypeSharesOneTransformation()
  {
    new FirstSystem();
    new SecondSystem();
    Assert.NotNull(FirstSystem.Transform);
    Assert.Same(FirstSystem.Transform, SecondSystem.Transform);
  }
}
