using System.Collections.Generic;
using System;


/// <summary>
/// Holds one generation of chromosomes, the generation counter and the settings used to breed the
/// next generation.
/// </summary>
public class Population{

    public int population_size;
    public double mutation_chance;
	public int generation;
	public List<Chromosome> population_list = new List<Chromosome>();



    // Param constructor
    public Population(double mutation_chance, int population_size, int gene_length){

		// Nothing here computes fitness, so callers must evaluate every chromosome before sorting
		// or breeding.
		this.mutation_chance = mutation_chance;
        this.population_size = population_size;

        // Create Population
        for (int i=0; i<population_size; i++)
            population_list.Add(new Chromosome(gene_length));
    }



    // Constructor without initial chromosomes, filled later while computing
    public Population(double mutation_chance, int population_size){
        // Starts with an empty list; compute_one_generation fills it with the elite and the
        // children.
        this.mutation_chance = mutation_chance;
        this.population_size = population_size;
    }



    // Pass two genetic strings and obtain the another two
    public static List<Chromosome> crossover(Chromosome parent_1, Chromosome parent_2){

        // Works on postfix gene lists. Each parent is split into its pieces, in order, and a
        // template in which every piece slot is left empty. Operators swap by rank, pieces swap
        // over a cut range, repeats are repaired, and the pieces are poured back into the
        // template. Neither parent's gen_list is changed. Each child keeps its own parent's
        // pattern of piece and operator slots, so a valid parent gives a child with a valid
        // postfix shape.
        List<Chromosome> childrens = new List<Chromosome>();
        Chromosome child1 = new Chromosome();
        Chromosome child2 = new Chromosome();

        List<String> actual_parent1_genes_list = parent_1.gen_list;
        List<String> actual_parent2_genes_list = parent_2.gen_list;


        // String list 1 cutting
        List<String> list_parent1_pieces = new List<String>();
        List<String> list_parent2_pieces = new List<String>();
        // String list 2 setting numbers as empty
        List<String> list_parent1_operators = new List<String>();
        List<String> list_parent2_operators = new List<String>();

        int number_caught = 0;

        foreach (String item in actual_parent1_genes_list){

            // If it is a number -> add to pieces, leave an empty slot in operators
            if (Genetic_Process_Script.is_a_number(item, out number_caught)){
                // Parsing and then calling ToString stores canonical digits, so "05" and "5"
                // become the same key.
                list_parent1_pieces.Add(number_caught.ToString());
                list_parent1_operators.Add(String.Empty);
            } else { // if it's an operator -> add only to operators
                list_parent1_operators.Add(item);
            }
        }

        foreach (String item in actual_parent2_genes_list){
            
            // If it is a number -> add to pieces, leave an empty slot in operators
            if (Genetic_Process_Script.is_a_number(item, out number_caught)){
                list_parent2_pieces.Add(number_caught.ToString());
                list_parent2_operators.Add(String.Empty);
            } else { // if it's an operator -> add only to operators
                list_parent2_operators.Add(item);
            }
        }


        // Dictionary containing each rectangle as key, and related other rectangles of cross in value lists
        Dictionary<String, List<String>> relationship_rectangles = new Dictionary<string, List<string>>();

        // Initialization
        foreach (String item in list_parent1_pieces)
            relationship_rectangles.Add(item, new List<String>());


        // Generate random integers: 0 <= indice_cruce1 <= indice_cruce2 < length-1
        Random rnd = Utilities.shared_random;
        // Next excludes its upper bound. With 9 pieces, indice_cruce1 falls in 0..6 and
        // indice_cruce2 in indice_cruce1..7, so the last piece is never in the range. With fewer
        // than two pieces, minValue exceeds maxValue and Next throws.
        int indice_cruce1 = rnd.Next(0, list_parent1_pieces.Count-2);
        int indice_cruce2 = rnd.Next(indice_cruce1, list_parent1_pieces.Count-1);


        // This is a trick to avoid many indices crossing when moving pieces, instead of operators
        List<bool> is_croping_indices = new List<bool>();

        int index_in_pieces = 0;

        for (int i=0; i<list_parent1_operators.Count; i++){
            
            if (list_parent1_operators[i] == String.Empty)
                index_in_pieces++;

            // index_in_pieces counts the pieces seen so far, including the current slot. With cut
            // points 2 and 4, the operators that follow the 2nd or 3rd piece are marked. Piece
            // slots are never marked.
            if (index_in_pieces >= indice_cruce1 && index_in_pieces < indice_cruce2 && list_parent1_operators[i] != String.Empty){
                is_croping_indices.Add(true);
            } else {
                is_croping_indices.Add(false);
            }
        }

        // Crossing the operators list #################################
        int index_in_operators;
        String old_element;

        // A marked operator of parent 1 swaps with the operator of the same rank in parent 2,
        // where rank counts operators only. Only operator values move; every empty piece slot
        // stays where it was.
        for (int i=0; i < list_parent1_operators.Count; i++){
            if (is_croping_indices[i]){

                // Find in parent 1 the i-est operator
                index_in_operators = 0;
                for (int j=0; j <= i; j++){
                    if (list_parent1_operators[j] != String.Empty)
                        index_in_operators++;
                }

                // Find in parent 2 the i-est operator
                for (int j=0; j < list_parent2_operators.Count; j++){
                    if (list_parent2_operators[j] != String.Empty) 
                        index_in_operators--;

                    // If parent 2 has fewer operators than this rank, the loop ends without a
                    // swap.
                    if (index_in_operators == 0){
                        old_element = list_parent1_operators[i];
                        list_parent1_operators[i] = list_parent2_operators[j];
                        list_parent2_operators[j] = old_element;
                        break;
                    }
                }
            }
        }
        // #############################################################


        // Movement of pieces %%%%%%%%%%%%%%%%%%%%%%%%%%%%
        String aux;

        // This range includes indice_cruce2, while the operator marking above excludes it.
        // RemoveAt followed by Insert at the same index replaces the element in place, so both
        // lists keep their length.
        for (int i=indice_cruce1; i<=indice_cruce2; i++){

            aux = list_parent1_pieces[i];
            list_parent1_pieces.RemoveAt(i);
            list_parent1_pieces.Insert(i, list_parent2_pieces[i]);
            list_parent2_pieces.RemoveAt(i);
            list_parent2_pieces.Insert(i, aux);
        }

        // Filling List of relationships
        for (int i=indice_cruce1; i<=indice_cruce2; i++){
            // Records each swapped pair in both directions. Both parents must hold the same set of
            // pieces, each once. Add above throws on a repeated piece in parent 1, and this
            // indexer throws KeyNotFoundException for a piece of parent 2 that parent 1 lacks.
            relationship_rectangles[list_parent1_pieces[i]].Add(list_parent2_pieces[i] );
            relationship_rectangles[list_parent2_pieces[i]].Add(list_parent1_pieces[i]);
        }

        // Normalize relationships
        Utilities.unfold_relationships(relationship_rectangles);

        // Corregir los cromosomas == REEMPLAZO
        for (int i=0; i<indice_cruce1; i++){
            // After the swap, child 1 can hold a piece twice, once before the range and once
            // inside it. Each outer copy is replaced by a related piece that child 1 lacks, taken
            // from child 2 outside the range, and child 2 receives the outer copy in exchange.
            // Only child 1 is scanned for repeats.
            for (int j=indice_cruce1; j<=indice_cruce2; j++){
                if (list_parent1_pieces[i] == list_parent1_pieces[j]){
                    
                    foreach (String element in relationship_rectangles[list_parent1_pieces[j]]){
                        if (!list_parent1_pieces.Contains(element)){
                            for (int k=0; k<indice_cruce1; k++){
                                if (element == list_parent2_pieces[k]){
                                    aux = list_parent1_pieces[i];
                                    list_parent1_pieces[i] = element;
                                    list_parent2_pieces[k] = aux;
                                }
                            }

                            for (int k=indice_cruce2+1; k<list_parent2_pieces.Count; k++){
                                if (element == list_parent2_pieces[k]){
                                    aux = list_parent1_pieces[i];
                                    list_parent1_pieces[i] = element;
                                    list_parent2_pieces[k] = aux;
                                }
                            }
                        }
                    }
                }
            }
        }


        // Same repair for the positions after the range.
        for (int i=indice_cruce2+1; i<list_parent1_pieces.Count; i++){
            for (int j=indice_cruce1; j<=indice_cruce2; j++){
                if (list_parent1_pieces[i] == list_parent1_pieces[j]){

                    foreach (String element in relationship_rectangles[list_parent1_pieces[j]]){
                        if (!list_parent1_pieces.Contains(element)){
                            for (int k=0; k<indice_cruce1; k++){
                                if (element == list_parent2_pieces[k]){
                                    aux = list_parent1_pieces[i];
                                    list_parent1_pieces[i] = element;
                                    list_parent2_pieces[k] = aux;
                                }
                            }

                            for (int k=indice_cruce2+1; k<list_parent2_pieces.Count; k++){
                                if (element == list_parent2_pieces[k]){
                                    aux = list_parent1_pieces[i];
                                    list_parent1_pieces[i] = element;
                                    list_parent2_pieces[k] = aux;
                                }
                            }
                        }
                    }
                }
            }
        }
        // %%%%%%%%%%

        // Adding reminents
        for (int i=0; i<list_parent1_operators.Count; i++)
            if (list_parent1_operators[i] == String.Empty){
                // The template has exactly one empty slot per piece, so this refills the slots
                // front to back and leaves the piece list empty.
                list_parent1_operators[i] = list_parent1_pieces[0];
                list_parent1_pieces.RemoveAt(0);
            }

        // Same refill for child 2.
        for (int i=0; i<list_parent2_operators.Count; i++)
            if (list_parent2_operators[i] == String.Empty){
                list_parent2_operators[i] = list_parent2_pieces[0];
                list_parent2_pieces.RemoveAt(0);
            }

        // The operator lists now hold the full genes. fitness is not set here, so it must be
        // recomputed before the children are sorted or used in a roulette.
        child1.gen_list = list_parent1_operators;
        child2.gen_list = list_parent2_operators;
        childrens.Add(child1);
        childrens.Add(child2);

        return childrens;

    }



    // Get a genetic string and mutate it by swapping 2 random genes
    public static bool mutation(Chromosome myChr){

        // Genetic string
        List<String> gene_string = myChr.gen_list;

        // Random numbers between 0 and string length
        Random rnd = Utilities.shared_random;
        // gene_string is the same list as myChr.gen_list, so the swaps below edit the chromosome
        // in place. When false is returned, nothing has been swapped. Next excludes its upper
        // bound, so both indices are valid positions.
        int num1 = rnd.Next(0, gene_string.Count);
        int num2 = rnd.Next(0, gene_string.Count);

        // Re-random of the second number because it can't be the same as the first
        while (num1 == num2){
            // A list with fewer than two genes never yields distinct indices, so this loop would
            // never end.
            num2 = rnd.Next(0, gene_string.Count);
        }

        // Numbers need to be ordered from smallest to highest, to let the algorithm works fine
        if (num1 > num2){
            int swap = num1;
            num1 = num2;
            num2 = swap;
        }

        // Swapping numbers
        if (Utilities.is_a_number(gene_string[num1]) && Utilities.is_a_number(gene_string[num2])){
            // Swapping two pieces leaves every slot type where it was, so the postfix stays valid.
            String aux = gene_string[num1];
            gene_string[num1] = gene_string[num2];
            gene_string[num2] = aux;

        // 3 Controls to check if the new chromosome is NOT invalid and do not agree to create such string

        // A)
        } else if (!Utilities.is_a_number(gene_string[num1])){
            
            // An operator moves right here. Every prefix keeps at least as many pieces relative to
            // operators as before, so the result stays valid.
            String aux = gene_string[num1];
            gene_string[num1] = gene_string[num2];
            gene_string[num2] = aux;

        // B) and C)
        } else if (Utilities.is_a_number(gene_string[num1]) && !Utilities.is_a_number(gene_string[num2])){

            // Moving the operator left and the piece right costs each prefix inside the range one
            // piece and adds one operator. A prefix needs at least one more piece than operators,
            // so before the swap it needs operators <= pieces - 3. Example: a prefix of 4 pieces
            // and 1 operator passes and becomes 3 pieces and 2 operators.
            int num_operators = 0;
            int num_numbers = 0;

            for (int i=0; i < gene_string.Count; i++){
                if (Utilities.is_a_number(gene_string[i]))
                    num_numbers++;
                else
                    num_operators++;

                // Returning false leaves the list untouched; compute_one_generation calls mutation
                // again until it returns true.
                if (i >= num1 && i <= num2 && num_operators > num_numbers - 3)
                    return false;

            }

            String aux = gene_string[num1];
            gene_string[num1] = gene_string[num2];
            gene_string[num2] = aux;
        }

        // Overwritting mutated chromosome gene list
        myChr.gen_list = gene_string;

        return true;
    }



    // Function to compare 2 chromosomes fitness
    public static int compare_fitness (Chromosome chr1, Chromosome chr2){
        // Ascending by fitness; double.CompareTo places NaN below every number.
        return chr1.fitness.CompareTo (chr2.fitness);
    }

    // Sort the population by the fitness in Descending order
    public void sort_population_by_fitness(){
        // List.Sort is unstable, so chromosomes with equal fitness have no fixed order. Reverse
        // then puts the highest fitness at index 0.
        Comparison<Chromosome> myComparison = new Comparison<Chromosome>(compare_fitness);
        population_list.Sort(myComparison);
        population_list.Reverse();
    }



    // Compute a generation of the genetic algorithm
    public void compute_one_generation(){

        // Breeds from fitness values already set on this list. Children come back without fitness,
        // so callers must evaluate the new list before the next call.
        double total_fitness_sum = 0;
        Random rnd = Utilities.shared_random;
        Population new_population = new Population(mutation_chance, population_size);
        this.generation++;


        Chromosome parent1 = new Chromosome();
        Chromosome parent2 = new Chromosome();
        Chromosome hijo1;
        Chromosome hijo2;
        List<Chromosome> res;
        
        // Elitism - Keeps the best from population
        for (int i=0; i<1; i++){
            // Index 0 is the best only if the list was sorted by fitness before this call.
            new_population.population_list.Add(this.population_list[i]);
        }

        // Total fitness
        foreach (var chromosome in this.population_list)
            total_fitness_sum += chromosome.fitness;

        // One elite plus children added in pairs; the second child of the last pair is dropped
        // when there is no room, so a population_size of 50 ends at 50.
        while (new_population.population_list.Count < this.population_size){

            // Roulette getting random number between 0 and total_fitness
            double random_value = Utilities.get_random_double_between(0, total_fitness_sum, rnd);
            // Each chromosome's chance of being picked is its share of total_fitness_sum, which
            // assumes no fitness is negative. If no partial sum exceeds random_value, the parent
            // keeps the pick from the previous pass, or on the first pass the Chromosome created
            // above.
            double value_partial_sum = 0;

            // Roulette running on population to get desired value by comparing
            foreach (var chr in this.population_list){

                // Add some fitness
                value_partial_sum += chr.fitness;

                // If partial sum is higher than the random description for first time, parents are obtained
                if (value_partial_sum > random_value){
                    parent1 = chr;
                    break;
                }
            }

            // RULETA #2 (to prevent coding a whole new method)
            random_value = Utilities.get_random_double_between(0, total_fitness_sum, rnd);
            value_partial_sum = 0;

            foreach (var chr in this.population_list){

                // Add some fitness
                value_partial_sum += chr.fitness;

                // If partial sum is higher than the random description for first time, parents are obtained
                if (value_partial_sum > random_value){
                    parent2 = chr;
                    break;
                }
            }

            // Crossover
            res = crossover(parent1, parent2);
            // parent1 and parent2 can be the same chromosome.
            hijo1 = res[0];
            hijo2 = res[1];

            new_population.population_list.Add(hijo1);
            if (new_population.population_list.Count < this.population_size)
                new_population.population_list.Add(hijo2);
        }

        
        // Starts at 1, so only the elite at index 0 is never mutated.
        for (int i=1; i<new_population.population_list.Count; i++){
            if (rnd.NextDouble() < this.mutation_chance)
                while(!mutation(new_population.population_list[i])){}
        }

        // generation was already advanced at the start of this method.
        this.population_list = new_population.population_list;

    }
}
