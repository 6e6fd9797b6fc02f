using System;
using System.Collections.Generic;

public class Chromosome
{
    public List<string>gen_list;
    public double fitness;
    int length;
    Rectangle_Node tree;

    public Chromosome()
    {
    }

    public Chromosome(List<string> chromosome)
    {
        gen_list = chromosome;
    }

    /// <summary>
    /// Builds a random postfix encoding of the given length: piece ids "1".."n" plus H/V operators.
    /// For length 7 there are 4 parts and 3 operators.
    /// </summary>
    public Chromosome(int length)
    {
        List<string> my_chromosome = new List<string>();

        int gen_length = length;
        // Integer division rounds up for odd lengths: 7 gives 4, 6 gives 3.
        int n_parts = (gen_length + 1) / 2; // If this is fractional, please round it up
        int n_operators = gen_length - n_parts;
        List<string> my_list_of_available_pieces = new List<string>();
        Random rnd_obj = Utilities.shared_random;
        for (int h = 1; h <= n_parts; h++ )
        {
            my_list_of_available_pieces.Add(h.ToString());
        }

        //Start with
        introduce_random_part_gene(my_chromosome, my_list_of_available_pieces, rnd_obj); //with this you'll have two parts, we already have assigned up to two pieces
        introduce_random_part_gene(my_chromosome, my_list_of_available_pieces, rnd_obj);
        introduce_random_operator_gene(my_chromosome, rnd_obj); //Having only two parts we are enforced by the logic fo the system to introduce an operator


        //count the genes of each kind
        for (int iteration = my_chromosome.Count; iteration < gen_length; iteration++)
        {
            int part_counter = 0;
            int operator_counter = 0;
            for (int k = 0; k < my_chromosome.Count; k++)
            {
                int dummy_non_used; //This there to check if the value is a number
                // Genes that parse as integers are piece ids; anything else is an operator.
                if (Genetic_Process_Script.is_a_number(my_chromosome[k], out dummy_non_used))
                {
                    part_counter += 1;
                }
                else
                {
                    operator_counter += 1;
                }
            }

            if (n_operators == n_parts + 1)
            {
                introduce_random_part_gene(my_chromosome, my_list_of_available_pieces, rnd_obj);
            }
            else if (my_list_of_available_pieces.Count == 0)
            {
                introduce_random_operator_gene(my_chromosome, rnd_obj);
            }
            else
            {
                // Next's upper bound is exclusive, so this yields 1 or 2.
                int choose_random_symbol = rnd_obj.Next(1, 3); //This give you a 1 or 2, 50/50
                if (choose_random_symbol == 1)
                {
                    introduce_random_part_gene(my_chromosome, my_list_of_available_pieces, rnd_obj);
                }
                if (choose_random_symbol == 2)
                {
                    introduce_random_operator_gene(my_chromosome, rnd_obj);

                    try
                    {
                        Stack<object> my_stack = new Stack<object>();
                        // Used only to check validity: an operator with fewer than two entries on
                        // the stack makes Pop throw.
                        build_stack_from_chromosome_simple(my_chromosome, my_stack);
                    }
                    catch (Exception e)
                    {
                        //Well... if this is the case, we have to erase the last element inserted, because it brok the stack. :(
                        my_chromosome.RemoveAt(my_chromosome.Count - 1);
                        //erased
                        //The we give the permission to the system to introduce a part
                        introduce_random_part_gene(my_chromosome, my_list_of_available_pieces, rnd_obj);
                    }

                }
            }
        }

        gen_list = my_chromosome;


    }

    public void set_phenotype(Rectangle_Node tree)
    {
        this.tree = tree;
    }

    public Rectangle_Node get_phenotype()
    {
        return this.tree;
    }


    //This routine is to add a random part in the construction of the chromosome
    public void introduce_random_part_gene(List<string>my_chromosome, List<string>my_list_of_available_pieces, Random rnd_obj)
    {
        //Visualize that my_list_of_available_pieces contains strings regarding indexes of the list of potential pieces.
        //This problem is a little bit abstract because you are fiting in a certain plane making use of a predifined list of pieces of the same type.
        //In this statement we get these indexes as string. If the program want to do stuff with them, you have to parse them to int

        int random_index = rnd_obj.Next(0, my_list_of_available_pieces.Count);
        string piece_to_add = my_list_of_available_pieces[random_index];
        my_chromosome.Add(piece_to_add);
        my_list_of_available_pieces.Remove(piece_to_add);
    }

    //This routine is to add a random operator in the construction of the chromosome
    public void introduce_random_operator_gene(List<string> my_chromosome,Random rnd_obj)
    {
        int choose_random_symbol = rnd_obj.Next(1, 3);
        if (choose_random_symbol == 1)
        {
            my_chromosome.Add("H");
        }
        if (choose_random_symbol == 2)
        {
            my_chromosome.Add("V");
        }
    }


    public void set_fitness(double new_fitness)
    {
        this.fitness = new_fitness;
    }

    public double get_fitness()
    {
        return this.fitness;
    }

    public void stack_simple(Stack<object>my_stack)
    {
        object my_object = new object();
        my_stack.Push(my_object);
    }

    /// <summary>
    /// Applies one operator in the validity check: two entries are popped and one pushed, shrinking
    /// the stack by one.
    /// </summary>
    public void unstack_operate_and_stack_simple(Stack<object>my_stack)
    {
        //Create the objects to expand the tree
        object my_object1 = new object();
        object my_object2 = new object();

        //Unstacking the two objects
        my_object1 = my_stack.Pop();
        my_object2 = my_stack.Pop();

        //Create an object standing for the H or V operator
        object my_parent = new object();

        //Stack the object
        my_stack.Push(my_parent);
    }

    /// <summary>
    /// Simulates postfix evaluation with placeholder objects. A complete valid chromosome leaves
    /// exactly one entry.
    /// </summary>
    public void build_stack_from_chromosome_simple(List<string>chromosome, Stack<object> my_stack)
    {
        for (int iterator = 0; iterator < chromosome.Count; iterator += 1)
        {
            int dummy = -1;
            if (Genetic_Process_Script.is_a_number(chromosome[iterator], out dummy))
            {
                stack_simple(my_stack);
            }
            else
            {
                unstack_operate_and_stack_simple(my_stack);
            }
        }
    }
   
}
