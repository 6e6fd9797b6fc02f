using Xunit;

public class Packing_Tests
{
    static Node sheet()
    {
        Node root = new Node();
        root.rect = new Rectangle(0, 0, 600, 420);
        return root;
    }

    [Fact]
    public void pieces_go_where_the_splits_put_them()
    {
        Node root = sheet();

        Rectangle first = root.insert_rect(new Rectangle(0, 0, 100, 50)).rect;
        Rectangle second = root.insert_rect(new Rectangle(0, 0, 100, 50)).rect;
        Rectangle wide = root.insert_rect(new Rectangle(0, 0, 500, 50)).rect;

        Assert.Equal((0f, 0f, 100f, 50f), (first.x, first.y, first.w, first.h));
        // The 100x370 rest of the first column splits top and bottom: the second piece goes below.
        Assert.Equal((0f, -50f), (second.x, second.y));
        // Too wide for the column, it goes to the 500x420 column beside it.
        Assert.Equal((100f, 0f), (wide.x, wide.y));
    }

    [Fact]
    public void an_exact_fit_fills_a_leaf_and_nothing_more_fits()
    {
        Node root = sheet();

        Node leaf = root.insert_rect(new Rectangle(0, 0, 600, 420));

        Assert.Same(root, leaf);
        Assert.True(leaf.filled);
        Assert.Null(root.insert_rect(new Rectangle(0, 0, 25, 25)));
    }

    [Fact]
    public void a_piece_larger_than_every_free_leaf_gets_null()
    {
        Node root = sheet();
        root.insert_rect(new Rectangle(0, 0, 100, 50));

        Assert.Null(root.insert_rect(new Rectangle(0, 0, 600, 50)));
        Assert.Null(root.insert_rect(new Rectangle(0, 0, 50, 421)));
    }
}
