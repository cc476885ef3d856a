using publicType;
using Xunit;

public class ReceiveTests
{
    // Replacing a list entry moves the item-change forwarding from the old entry to the new one.
    [Fact]
    public void ReplacedEntryForwardsItsChanges()
    {
        var names = new NotifyingObservableCollection<ValueNameClass> { new ValueNameClass() };
        var old = names[0];
        var replacement = new ValueNameClass();
        int forwarded = 0;
        names.ItemPropertyChanged += (sender, e) => { Assert.Same(replacement, sender); forwarded++; };

        names[0] = replacement;
        old.Value = 5;
        replacement.Value = 6;

        Assert.Equal(1, forwarded);
    }
}
