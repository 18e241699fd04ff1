using Decal.Adapter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AetherFilter.Tests
{
    /// <summary>
    /// Starts the filter as Decal does and hands it messages given as JSON; Decal's own views of the
    /// character and world start empty for each test.
    /// </summary>
    public abstract class FilterTests
    {
        protected readonly CharacterFilter Filter = new CharacterFilter();

        protected FilterTests()
        {
            CoreManager.Current.CharacterFilter.Enchantments.Clear();
            Filter.Initialize();
        }

        protected void Server(string json)
        {
            Filter.DispatchServer(new Message(json));
        }

        protected void Client(string json)
        {
            Filter.DispatchClient(new Message(json));
        }
    }
}
