using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class Genetic_Rules_Tests
{
    static readonly Genetic_Process_Script script = new Genetic_Process_Script();

    static void assert_valid_over_nine_pieces(List<String> genes)
    {
        Assert.Equal(0, script.validate_chromosome(genes));
        Assert.Equal(Enumerable.Range(1, 9).Select(n => n.ToString()), genes.Where(Utilities.is_a_number).OrderBy(int.Parse));
    }

    static IEnumerable<bool> slot_pattern(List<String> genes)
    {
        return genes.Select(Utilities.is_a_number);
    }

    [Fact]
    public void crossover_gives_two_valid_children_with_their_parents_slot_pattern()
    {
        for (int i = 0; i < 300; i++)
        {
            Chromosome parent_1 = new Chromosome(17), parent_2 = new Chromosome(17);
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
            while (!Population.mutation(chromosome)) { }
            assert_valid_over_nine_pieces(chromosome.gen_list);
        }
    }

    [Fact]
    public void a_generation_keeps_the_best_of_a_sorted_population_first()
    {
        Population population = new Population(0.5, 10, 17);
        for (int i = 0; i < 10; i++)
        {
            population.population_list[i].fitness = i + 1;
        }
        population.sort_population_by_fitness();
        Chromosome best = population.population_list[0];

        population.compute_one_generation();

        Assert.Same(best, population.population_list[0]);
        Assert.Equal(1, population.generation);
    }
}
