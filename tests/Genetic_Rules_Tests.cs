/*
 * Tests the genetic rules on their own, with no scene loaded: decoding a postfix gene list into a
 * tree of placed rectangles, the fitness score, the validity check, and whether random
 * chromosomes, crossover, mutation and one generation leave chromosomes valid. One shared script
 * serves the validity checks, while script_over builds a script whose pieces have chosen sizes and
 * whose two factor fields read "1". The random tests repeat 300 times so that many draws are
 * checked, and a Chromosome of 17 genes holds nine pieces and eight operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Genetic_Rules_Tests
{
    static readonly Genetic_Process_Script script = new Genetic_Process_Script();

    static void assert_valid_over_nine_pieces(List<String> genes)
    {
        // validate_chromosome answers 0 for a valid list, and sorting the numeric genes must give
        // exactly 1 to 9, so each of nine pieces appears once.
        Assert.Equal(0, script.validate_chromosome(genes));
        Assert.Equal(Enumerable.Range(1, 9).Select(n => n.ToString()), genes.Where(Utilities.is_a_number).OrderBy(int.Parse));
    }

    /// <summary>
    /// True marks a piece slot and false an operator slot; crossover is expected to keep each
    /// parent's pattern.
    /// </summary>
    static IEnumerable<bool> slot_pattern(List<String> genes)
    {
        return genes.Select(Utilities.is_a_number);
    }

    // A script over pieces of the given sizes, with both fitness factors at 1.
    static Genetic_Process_Script script_over(params Vector2[] sizes)
    {
        Genetic_Process_Script over = new Genetic_Process_Script();
        // One new GameObject per size; each gets a RectTransform from the GameObject constructor,
        // so the GetComponent below finds one.
        over.list_pieces = sizes.Select(size => new GameObject()).ToList();
        for (int i = 0; i < sizes.Length; i++)
        {
            over.list_pieces[i].GetComponent<RectTransform>().sizeDelta = sizes[i];
        }
        // The factors are read from these fields as text, so both are set to "1" to leave the
        // score unweighted.
        over.field_min_rect_factor = new GameObject().AddComponent<InputField>();
        over.field_sq_factor = new GameObject().AddComponent<InputField>();
        over.field_min_rect_factor.text = over.field_sq_factor.text = "1";
        return over;
    }

    [Theory]
    [InlineData("H", 40, 40, 30, 0)]
    [InlineData("V", 30, 60, 0, -20)]
    public void decoding_puts_the_right_piece_beside_or_below_the_left_one(String op, float w, float h, float right_x, float right_y)
    {
        // Piece ids are 0-based: piece 0 is 30x20 and piece 1 is 10x40. For H the pair is 30+10 =
        // 40 wide and max(20, 40) = 40 high, with the right piece at x 30; for V it is 30 wide and
        // 20+40 = 60 high, with the right piece at y -20, since y grows upward.
        Genetic_Process_Script decoder = script_over(new Vector2(30, 20), new Vector2(10, 40));
        // The stack is supplied here; after decoding, the only entry is the root, so popping it
        // leaves the stack empty.
        decoder.node_Stack = new Stack<Rectangle_Node>();

        decoder.build_stack_from_chromosome(new List<String> { "1", "2", op });
        Rectangle_Node root = decoder.node_Stack.Pop();
        decoder.calculate_positions(root);

        Assert.Empty(decoder.node_Stack);
        Assert.Equal((w, h), (root.rect.w, root.rect.h));
        Assert.Equal((0, 0f, 0f), (root.left.rect.get_id(), root.left.rect.x, root.left.rect.y));
        Assert.Equal((1, right_x, right_y), (root.right.rect.get_id(), root.right.rect.x, root.right.rect.y));
    }

    [Fact]
    public void fitness_adds_material_use_and_squareness()
    {
        // Stacked with V, 40x20 and 20x20 make a 40x40 box, so the expected 1.75 fits material use
        // 1200 / 1600 = 0.75 plus squareness 40 / 40 = 1, each factor being 1.
        Genetic_Process_Script scorer = script_over(new Vector2(40, 20), new Vector2(20, 20));
        Chromosome chromosome = new Chromosome(new List<String> { "1", "2", "V" });

        scorer.calculate_chromosome_phenotype_and_set_phenotype(chromosome);

        Assert.Equal(1.75, chromosome.fitness, 10);
    }

    [Fact]
    public void validate_chromosome_tells_valid_too_many_pieces_and_too_many_operators()
    {
        // The first list leaves one tree. The second leaves two on the stack and gives 1. In the
        // third, H finds a single operand and gives 2.
        Assert.Equal(0, script.validate_chromosome(new List<String> { "1", "2", "H", "3", "V" }));
        Assert.Equal(1, script.validate_chromosome(new List<String> { "1", "2", "H", "3" }));
        Assert.Equal(2, script.validate_chromosome(new List<String> { "1", "H", "2" }));
    }

    [Fact]
    public void a_random_chromosome_is_valid_postfix_holding_every_piece_once()
    {
        for (int i = 0; i < 300; i++)
        {
            assert_valid_over_nine_pieces(new Chromosome(17).gen_list);
        }
    }

    [Fact]
    public void crossover_gives_two_valid_children_with_their_parents_slot_pattern()
    {
        for (int i = 0; i < 300; i++)
        {
            Chromosome parent_1 = new Chromosome(17), parent_2 = new Chromosome(17);
            // A copy is taken before crossover so the next assert can show parent_1's genes are
            // left unchanged.
            List<String> genes_1 = new List<String>(parent_1.gen_list);
            List<Chromosome> children = Population.crossover(parent_1, parent_2);

            Assert.Equal(genes_1, parent_1.gen_list);
            Assert.Equal(slot_pattern(parent_1.gen_list), slot_pattern(children[0].gen_list));
            Assert.Equal(slot_pattern(parent_2.gen_list), slot_pattern(children[1].gen_list));
            assert_valid_over_nine_pieces(children[0].gen_list);
            assert_valid_over_nine_pieces(children[1].gen_list);
        }
    }

    [Fact]
    public void mutation_leaves_a_valid_chromosome()
    {
        for (int i = 0; i < 300; i++)
        {
            Chromosome chromosome = new Chromosome(17);
            // Mutation is repeated until it returns true, so the check runs on a chromosome the
            // call reports as mutated.
            while (!Population.mutation(chromosome)) { }
            assert_valid_over_nine_pieces(chromosome.gen_list);
        }
    }

    [Fact]
    public void a_generation_keeps_the_best_of_a_sorted_population_first()
    {
        // A population of ten, matching the loop that hands out fitness 1 to 10 by hand.
        Population population = new Population(0.5, 10, 17);
        for (int i = 0; i < 10; i++)
        {
            population.population_list[i].fitness = i + 1;
        }
        population.sort_population_by_fitness();
        Chromosome best = population.population_list[0];

        population.compute_one_generation();

        // Assert.Same requires the chromosome the sort put first to be kept as the same object,
        // not as a copy.
        Assert.Same(best, population.population_list[0]);
        Assert.Equal(1, population.generation);
    }
}
