/*
 * Drives the whole scene through Engine.run_line, just as typed lines would. The constructor opens
 * the setup window, adds nine pieces, types the factors and a population of 20 and starts the
 * process; each test then presses a results-window button. population_list[0] counts as the best.
 * assert_best_is_shown_and_drawn decodes that chromosome's tree, sums the nested offsets to find
 * where each piece belongs, and compares this with where the piece is drawn on
 * panel_sheet_process_window. It also checks that no two drawn pieces overlap. Each test builds a
 * new Engine, which reloads the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Results_Window_Tests
{
    readonly Engine engine = new Engine();
    /// <summary>
    /// Find succeeds because the Engine built just above has created Script_Holder in the freshly
    /// cleared scene.
    /// </summary>
    readonly Genetic_Process_Script genetic = GameObject.Find("Script_Holder").GetComponent<Genetic_Process_Script>();

    // Nine pieces: 1 and 2 are 100x50, 3 is 60x50, 4 and 5 are 60x80, 6 and 7 are 30x80, 8 and 9
    // are 30x40; then the factors and the population typed, and the process started.
    public Results_Window_Tests()
    {
        // A typed size stays in force until it is typed again, which is how each pair of pieces
        // shares a size. field_population_size 20 gives the 20 chromosomes checked later.
        String[] lines = {
            "button_starting_window", "inputField_piece_width 100", "inputField_piece_height 50",
            "button_add_piece", "button_add_piece", "inputField_piece_width 60", "button_add_piece",
            "inputField_piece_height 80", "button_add_piece", "button_add_piece", "inputField_piece_width 30",
            "button_add_piece", "button_add_piece", "inputField_piece_height 40", "button_add_piece", "button_add_piece",
            "field_min_rect_factor 1", "field_sq_factor 1", "field_mutation_chance 0.1", "field_population_size 20",
            "button_start_process" };
        foreach (String line in lines)
        {
            engine.run_line(line);
        }
    }

    String text(String name)
    {
        return ((Text)engine.wired[name]).text;
    }

    Chromosome best()
    {
        return genetic.my_population.population_list[0];
    }

    Vector2 drawn(int piece_number)
    {
        // Piece numbers are 1-based and list_pieces is 0-based. Value throws if the piece is not
        // nested under the results panel.
        return Engine.position_on(((GameObject)engine.wired["panel_sheet_process_window"]).transform, engine.app.list_pieces[piece_number - 1]).Value;
    }

    // Every leaf of the decoded tree, with its piece number and where the tree puts it.
    static void leaves(Rectangle_Node node, float x, float y, List<(int, Vector2)> found)
    {
        // Each node's offset is added to those of its ancestors, so a leaf's total is relative to
        // the root, just as position_on sums localPosition up to the panel.
        x += node.rect.x;
        y += node.rect.y;
        // An inner node comes from an operator and has two children, so a missing left child marks
        // a leaf.
        if (node.left == null)
        {
            // get_id is 0-based, so 1 is added to match the numbering used by drawn.
            found.Add((node.rect.get_id() + 1, new Vector2(x, y)));
            return;
        }
        leaves(node.left, x, y, found);
        leaves(node.right, x, y, found);
    }

    void assert_best_is_shown_and_drawn()
    {
        // The text must show the fitness in the default double format.
        Assert.Equal("Fitness: " + best().fitness, text("text_fitness_of_best"));
        List<(int, Vector2)> placed = new List<(int, Vector2)>();
        leaves(best().get_phenotype(), 0, 0, placed);
        // The tree must hold each of the nine pieces exactly once.
        Assert.Equal(Enumerable.Range(1, 9), placed.Select(leaf => leaf.Item1).OrderBy(n => n));
        foreach ((int number, Vector2 position) in placed)
        {
            Assert.Equal(position, drawn(number));
        }
        for (int i = 0; i < 9; i++)
        {
            for (int j = i + 1; j < 9; j++)
            {
                Rect a = engine.app.list_pieces[i].GetComponent<RectTransform>().rect, b = engine.app.list_pieces[j].GetComponent<RectTransform>().rect;
                Vector2 p = drawn(i + 1), q = drawn(j + 1);
                // Each rectangle spans right from x and down from y. Overlap means both the x and
                // the y intervals cross strictly, so pieces that only touch along an edge pass.
                Assert.False(p.x < q.x + b.width && q.x < p.x + a.width && p.y - a.height < q.y && q.y - b.height < p.y);
            }
        }
    }

    [Fact]
    public void start_process_scores_a_population_and_draws_its_best()
    {
        Assert.False(((Canvas)engine.wired["canvas_problem_setup_window"]).enabled);
        Assert.True(((Canvas)engine.wired["canvas_genetic_results_window"]).enabled);
        // The results panel takes the sheet's 600x420, which the Engine set by putting the sheet
        // scrollbars at 1.
        Assert.Equal(new Vector2(600, 420), ((GameObject)engine.wired["panel_sheet_process_window"]).GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(20, genetic.my_population.population_list.Count);
        // 17 genes are nine pieces plus eight operators.
        Assert.All(genetic.my_population.population_list, chromosome => Assert.Equal(17, chromosome.gen_list.Count));
        assert_best_is_shown_and_drawn();
    }

    [Fact]
    public void one_generation_counts_and_never_loses_the_best()
    {
        double first_best = best().fitness;

        engine.run_line("button_compute_next_generation");
        Assert.Equal("Generation 1", text("text_generation_number"));
        engine.run_line("button_compute_next_generation");

        Assert.Equal("Generation 2", text("text_generation_number"));
        // Across two generations the best fitness must not fall, and the best must still match
        // what is drawn.
        Assert.True(best().fitness >= first_best);
        assert_best_is_shown_and_drawn();
    }

    [Fact]
    public void the_many_generations_button_runs_its_loop_then_shows_time_and_best()
    {
        Chromosome first = best();

        engine.run_line("button_compute_50_generations");

        // One click, counting up from 0, must end at generation 1000.
        Assert.Equal("Generation 1000", text("text_generation_number"));
        Assert.StartsWith("Time: ", text("text_time"));
        Assert.True(best().fitness >= first.fitness);
        // Each generation keeps its own best as the next one's elite, so the starting best gives
        // way once a child beats it.
        Assert.DoesNotContain(first, genetic.my_population.population_list);
        assert_best_is_shown_and_drawn();
    }

    [Fact]
    public void compute_until_change_stops_when_the_best_changes()
    {
        double first_best = best().fitness;

        engine.run_line("button_compute_until_change");

        // The loop ends either when the best's fitness differs or at generation 10000, whichever
        // comes first.
        Assert.True(best().fitness != first_best || genetic.my_population.generation == 10000);
        Assert.Equal("Generation " + genetic.my_population.generation, text("text_generation_number"));
        Assert.StartsWith("Time: ", text("text_time"));
        assert_best_is_shown_and_drawn();
    }

    [Fact]
    public void debug_population_logs_each_chromosome()
    {
        // Debug.Log writes to Console, so output is captured and then restored before the asserts,
        // letting failures print normally.
        TextWriter standard_output = Console.Out;
        StringWriter console = new StringWriter();
        Console.SetOut(console);
        engine.run_line("button_debug_population");
        Console.SetOut(standard_output);

        String[] logged = console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // There is one logged line per chromosome, 20 in all, and the first belongs to the best.
        Assert.Equal(20, logged.Length);
        Assert.Equal("Chromosome number 0: FITNESS = " + best().fitness + ", GENOTYPE -> " + String.Join(" ", best().gen_list), logged[0]);
    }

    [Fact]
    public void my_button_draws_the_fixed_layout()
    {
        engine.run_line("my_button");

        // 1 5 H 7 6 V 2 H 4 H V 9 8 V 3 V H
        Vector2[] expected = {
            new Vector2(0, 0), new Vector2(30, -80), new Vector2(190, -80), new Vector2(130, -80), new Vector2(100, 0),
            new Vector2(0, -160), new Vector2(0, -80), new Vector2(190, -40), new Vector2(190, 0) };
        // expected gives where each piece lands, piece 1 first, relative to the results panel.
        Assert.Equal(expected, Enumerable.Range(1, 9).Select(drawn));
    }
}
