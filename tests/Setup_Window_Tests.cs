/*
 * Drives the starting and setup windows through typed lines: the population slider, the piece
 * scrollbars and fields, the colour sliders, adding pieces that are packed onto panel_sheet,
 * resizing the sheet, rearranging and clearing. Each test gets a new Engine, whose constructor
 * starts the controls at a 25x25 piece, a 600x420 sheet, white and a population of 50. The helpers
 * read a Text, a panel's size or a piece by its index.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test loads the scene, which replaces the last one, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Setup_Window_Tests
{
    readonly Engine engine = new Engine();

    String text(String name)
    {
        return ((Text)engine.wired[name]).text;
    }

    Vector2 size(String name)
    {
        return ((GameObject)engine.wired[name]).GetComponent<RectTransform>().sizeDelta;
    }

    GameObject piece(int index)
    {
        return engine.app.list_pieces[index];
    }

    void add_pieces(int count, int width, int height)
    {
        engine.run_line("inputField_piece_width " + width);
        engine.run_line("inputField_piece_height " + height);
        for (int i = 0; i < count; i++)
        {
            engine.run_line("button_add_piece");
        }
    }

    [Fact]
    public void the_start_window_shows_the_population_size_and_opens_the_setup()
    {
        // The slider is set before the window button is pressed, and its value must still show
        // afterwards.
        engine.run_line("slider_population_size 30");
        engine.run_line("button_starting_window");

        Assert.Equal("Population size: 30", text("text_population_size"));
        Assert.False(((Canvas)engine.wired["canvas_starting_window"]).enabled);
        Assert.True(((Canvas)engine.wired["canvas_problem_setup_window"]).enabled);
    }

    [Fact]
    public void a_piece_scrollbar_resizes_the_piece()
    {
        // A piece scrollbar maps 0..1 onto 25..125, so height 1 gives 125. The width stays 25, and
        // the area is 25 * 125 = 3125.
        engine.run_line("scrollbar_piece_height 1");

        Assert.Equal(new Vector2(25, 125), size("panel_piece"));
        Assert.Equal("125", ((InputField)engine.wired["inputField_piece_height"]).text);
        Assert.Equal("Area: 3125", text("text_piece_area"));

        engine.run_line("scrollbar_piece_height 0");
        Assert.Equal(new Vector2(25, 25), size("panel_piece"));
    }

    [Fact]
    public void a_typed_piece_size_is_clamped_and_moves_its_scrollbar()
    {
        Scrollbar scrollbar = (Scrollbar)engine.wired["scrollbar_piece_width"];

        // 200 is clamped to 125, the top of the range, which puts the scrollbar at 1.
        engine.run_line("inputField_piece_width 200");
        Assert.Equal((125f, 1f), (size("panel_piece").x, scrollbar.value));

        // 75 puts the scrollbar at (75 - 25) / 100 = 0.5.
        engine.run_line("inputField_piece_width 75");
        Assert.Equal((75f, 0.5f), (size("panel_piece").x, scrollbar.value));

        TextWriter standard_output = Console.Out;
        StringWriter console = new StringWriter();
        // Console output is captured to read the message printed when 50.5, not being an integer,
        // is rejected; the size and scrollbar keep 75 and 0.5.
        Console.SetOut(console);
        engine.run_line("inputField_piece_width 50.5");
        Console.SetOut(standard_output);
        Assert.Equal((75f, 0.5f), (size("panel_piece").x, scrollbar.value));
        Assert.Contains("El valor introducido no es válido", console.ToString());
    }

    [Fact]
    public void each_piece_keeps_the_colour_it_was_added_with()
    {
        // The colour is fixed when a piece is added: the second slider change alters only the
        // second piece. G starts at 1, as set by the Engine.
        engine.run_line("slider_RGB_R 0.5");
        engine.run_line("slider_RGB_B 0");
        engine.run_line("button_add_piece");
        engine.run_line("slider_RGB_G 0.25");
        engine.run_line("button_add_piece");

        Color first = piece(0).GetComponent<Image>().color, second = piece(1).GetComponent<Image>().color;
        Assert.Equal((0.5f, 1f, 0f), (first.r, first.g, first.b));
        Assert.Equal((0.5f, 0.25f, 0f), (second.r, second.g, second.b));
    }

    [Fact]
    public void added_pieces_are_numbered_packed_and_counted_and_one_that_fits_nowhere_is_not_added()
    {
        // On the 600x420 sheet the second 100x50 piece goes below the first at (0, -50). The
        // capacity is 252000 - 2 * 5000 = 242000, which is 96.03 %.
        add_pieces(2, 100, 50);

        Assert.Equal("2", piece(1).transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(new Vector3(0, -50, 0), piece(1).transform.localPosition);
        Assert.Equal("Capacity: 242000 / 252000  ( 96.03 % )", text("text_sheet_remaining_capacity"));

        engine.run_line("button_sheet_clear");
        engine.run_line("inputField_sheet_width 320");
        engine.run_line("inputField_sheet_height 200");
        // On a 320x200 sheet two 125x125 pieces sit side by side. The remaining 70 x 200 strip and
        // the 195 x 75 strip below them are each too small for a third, so it is neither listed
        // nor put on the sheet.
        add_pieces(2, 125, 125);
        Transform sheet = ((GameObject)engine.wired["panel_sheet"]).transform;
        int on_sheet = sheet.childCount;
        engine.run_line("button_add_piece");

        Assert.Equal(2, engine.app.list_pieces.Count);
        Assert.Equal(on_sheet, sheet.childCount);
        Assert.Equal(new Vector3(125, 0, 0), piece(1).transform.localPosition);
    }

    [Fact]
    public void a_smaller_sheet_repacks_and_hides_the_pieces_that_no_longer_fit()
    {
        // Four 125x125 pieces fit in a row of 600 but not of 320. Repacking puts two per row, so
        // piece 3 lands at (0, -125).
        add_pieces(4, 125, 125);

        engine.run_line("inputField_sheet_width 320");
        Assert.Equal(new Vector3(0, -125, 0), piece(2).transform.localPosition);
        Assert.False(((GameObject)engine.wired["panel_warning_and_help"]).activeSelf);

        // Scrollbar 0 sets the sheet height to 200, where only one row of two fits. The capacity
        // becomes 320 * 200 - 2 * 15625 = 32750, the last two pieces are hidden and the warning is
        // shown.
        engine.run_line("scrollbar_canvas_sheet_height 0");

        Assert.Equal(new Vector2(320, 200), size("panel_sheet"));
        Assert.StartsWith("Capacity: 32750.", text("text_sheet_remaining_capacity"));
        Assert.Equal(new[] { true, true, false, false }, engine.app.list_pieces.ConvertAll(go => go.activeSelf));
        Assert.True(((GameObject)engine.wired["panel_warning_and_help"]).activeSelf);
    }

    [Fact]
    public void rearrange_repacks_every_piece_from_scratch()
    {
        add_pieces(2, 100, 50);
        // Moving the piece by hand checks that rearranging puts it back where packing places it,
        // rather than keeping its position.
        piece(1).transform.localPosition = new Vector3(300, -300, 0);

        engine.run_line("button_sheet_rearrange");

        Assert.Equal(new Vector3(0, -50, 0), piece(1).transform.localPosition);
        Assert.True(piece(1).activeSelf);
    }

    [Fact]
    public void clear_empties_the_sheet_and_gives_back_its_capacity()
    {
        add_pieces(2, 100, 50);
        GameObject first = piece(0);

        // Clearing empties the list and deactivates the removed pieces, restoring the full 252000.
        engine.run_line("button_sheet_clear");

        Assert.Empty(engine.app.list_pieces);
        Assert.False(first.activeSelf);
        Assert.Equal("Capacity: 252000 / 252000  ( 100.00 % )", text("text_sheet_remaining_capacity"));
    }
}
