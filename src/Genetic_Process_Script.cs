using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the results window. It builds the population from the pieces of App_Script, turns each
/// chromosome into a tree of rectangles, scores it, and places the piece objects of the best layout
/// on the sheet panel.
/// </summary>
public class Genetic_Process_Script : MonoBehaviour {

    
    // Variables from the App Script
    public List<GameObject> list_pieces;
    public Button button_start_process;
    public Canvas canvas_problem_setup_window;
	public Canvas canvas_genetic_results_window;
	public GameObject panel_canvas_sheet_process_window;
    public GameObject panel_sheet_process_window;



    // Variables
    public List<String> chromosome;
    public float current_sheet_width;
    public float current_sheet_height;
    public Stack<Rectangle_Node> node_Stack;

    // Text holders
    public Text text_generation_number;
    public Text text_fitness_of_best;
    public Text text_time;
    
    // Buttons
	public Button my_button;
    public Button button_compute_next_generation;
    public Button button_compute_50_generations;
    public Button button_debug_population;
    public Button button_compute_until_change;

    // Parameters input
    public InputField field_min_rect_factor;
    public InputField field_sq_factor;
    public InputField field_mutation_chance;
    public InputField field_population_size;



    
    // Objects
	public Population my_population;

    // TIME
    private double time_elapsed;



    // Use this for initialization
    private void Start () {
		
        button_start_process.onClick.AddListener(() => {

            button_start_process_onClick();

        });
    }



    // Method
    public void calculate_chromosome_phenotype_and_set_phenotype (Chromosome chr){
        // node_Stack is a shared field, so each evaluation starts with a new stack. For a valid
        // postfix chromosome, exactly one node, the root, is left to pop.
        this.node_Stack = new Stack<Rectangle_Node>();
        build_stack_from_chromosome(chr.gen_list);
        Rectangle_Node fatherRoot = this.node_Stack.Pop();
        this.calculate_positions(fatherRoot);
        chr.set_phenotype(fatherRoot);
        this.calculate_and_set_fitness(chr, fatherRoot, this.list_pieces);
    }

#region Methods for manage stack, argument checking, etc

    //Add element to stack
    public void stack (List<GameObject> list_pieces, int id){

        // id is a zero-based index into list_pieces, while genes are one-based; see
        // build_stack_from_chromosome.
        float width =  list_pieces[id].GetComponent<RectTransform>().rect.width;
        float height =  list_pieces[id].GetComponent<RectTransform>().rect.height;

        Rectangle rect = new Rectangle(0, 0, width, height);
        rect.set_id(id);

        Rectangle_Node f = new Rectangle_Node(rect);
        this.node_Stack.Push(f);
    }

    // Unstack, operate and stack again
    public void unstack_operate_and_stack (String op){
        // The first pop is the operand pushed most recently, so it becomes the right child and p
        // the left. With p 30x20 and f 10x40, H gives 40x40 and V gives 30x60. With fewer than two
        // nodes on the stack, Pop throws InvalidOperationException.
        Rectangle_Node f = this.node_Stack.Pop();
        Rectangle_Node p = this.node_Stack.Pop();

        Rectangle node_rect;
        float w,h,wf,hf;
        
        // If horizontal, the operator is H
        if (op == "H"){
            w = f.rect.w + p.rect.w;
            h = Math.Max(f.rect.h, p.rect.h);
            node_rect = new Rectangle(0,0,w,h);
        } else if (op == "V"){ // If vertical, the operator is V
            wf = Math.Max(f.rect.w, p.rect.w);
            hf = f.rect.h + p.rect.h;
            node_rect = new Rectangle(0,0, wf, hf);
        } else {
            throw new System.ArgumentException("Parameter can only be \"H\" or \"V\"", "op (operator)");
        }

        Rectangle_Node f2 = new Rectangle_Node(node_rect);
        f2.integration_type = op;
        f2.set_left_child(p);
        f2.set_right_child(f);
        this.node_Stack.Push(f2);
    }

    /// <summary>
    /// Given a root from a binary tree, calculate the correct positions for itś children,
    /// relative to the position of their parent.
    /// </summary>
    /// <param name="root"></param>
    public void calculate_positions (Rectangle_Node root){
        // If leaf, return
        if (root.left == null) return;

        // Only x and y are written here; sizes were fixed when the tree was built. The root keeps
        // its own position. A node with a left child is taken to have a right one, which
        // unstack_operate_and_stack always sets.
        calculate_positions(root.left);
        calculate_positions(root.right);

        // left treated element of root has trivial position, 0,0 (relative position)
        root.left.rect.x = 0;
        root.left.rect.y = 0;

        if (root.integration_type == "V"){ // Int vertical, right element will be on the bottom of left element
            root.right.rect.x = 0;
            // Unity's y axis points up, so placing below means a negative y equal to the left
            // element's height.
            root.right.rect.y = 0 - root.left.rect.h;
        } else if (root.integration_type == "H"){ // Int horizontal, right element will be on the right of left element
            root.right.rect.x = 0 + root.left.rect.w;
            root.right.rect.y = 0;
        }
    }

    /// <summary>
    /// Checks if a string is a number value
    /// </summary>
    /// <param name="str"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    public static bool is_a_number (String str, out int n){
        // On failure n is 0. "H" and "V" fail and count as operators, while any integer text,
        // negatives included, counts as a piece.
        return Int32.TryParse(str, out n);
    }

    /// <summary>
    /// Get a Rectangle binary tree, passed by parameter. For each leaf, it gets the parent position and passes it
    /// to the prefab object, instantiating the gameobject. Finally, it applies the position of the children plus the parent.
    /// </summary>
    /// 
    /// <WARNING>
    /// 
    /// Pre-requisite: The original size of the prefab MUST match the seted parameters.
    /// 
    /// </WARNING>
    /// 
    /// <param name="tree"> [Rectangle_Node] The tree made of Rectangle_Nodes, recursively built </param>
    /// <param name="parent_piece"> [GameObject] The instantiated prefab </param>
    public void draw_pieces (Rectangle_Node tree, GameObject parent_piece){

        // Leaves reuse the existing piece objects from list_pieces and move them under the new
        // parent. Each internal node gets a new empty GameObject. id_get is only used for leaves.
        int id_get = tree.rect.get_id();
        GameObject structure;

        if (tree.left == null && tree.right == null){ // if the element is a leaf type
            structure = this.list_pieces[id_get];
        } else {
            structure = new GameObject();
        }
        
        structure.transform.SetParent(parent_piece.transform);
        // Positions from calculate_positions are relative to the parent node, which is what
        // localPosition means under nested parents.
        structure.transform.localPosition = new Vector2(tree.rect.x,  tree.rect.y);
        
        if (tree.left == null && tree.right == null) return;

        draw_pieces(tree.left, structure);
        draw_pieces(tree.right, structure);
    }
#endregion

    /// <summary>
    /// From a chromosome given by parameter, build the stack which generates a Rectangle_Node binary tree.
    /// </summary>
    public void build_stack_from_chromosome (List<String> chromosome){
        // Evaluates the genes as postfix: a piece pushes, and H or V pops two nodes and pushes
        // their union. Genes are one-based piece numbers, so "3" refers to list_pieces[2]. Any
        // other non-number gene throws ArgumentException.
        for (int i=0; i<chromosome.Count; i++){
            int id_to_convert = -1;
            if (is_a_number(chromosome[i], out id_to_convert))
                this.stack(this.list_pieces, id_to_convert-1);
            else
                this.unstack_operate_and_stack(chromosome[i]);
        }
    }


    /// if the method returns 0, chromosome is valid and can be converted without restrictions
    /// if the method returns 1, chromosome is invalid because it has too many numbers
    /// if the method returns 2, chromosome is invalid because it has too many operands
    public int validate_chromosome (List<String> chromosome){

        // Returns 2 as soon as a prefix has as many operators as pieces, because an operator there
        // would find fewer than two nodes. An empty list returns 1.
        int num_operands = 0;
        int num_numbers = 0;

        foreach (var item in chromosome){
            int n;
            if (is_a_number(item, out n))
                num_numbers++;
            else
                num_operands++;

            if (num_operands > num_numbers-1)
                return 2;
        }

        return ((num_operands == num_numbers-1) ? 0 : 1);
    }

    /// <summary>
    /// Calculates and assigns the fitness to a chromosome object, needing the binary tree for calculate
    /// heuristic factors and the gameobject list pieces for the area factor
    /// </summary>
    /// <param name="chr"> Chromosome object for assign the fitness </param>
    /// <param name="tree"> Rectangle_Node phenotype building </param>
    /// <param name="list_pieces"> Gameobject pieces list</param>
    public void calculate_and_set_fitness (Chromosome chr, Rectangle_Node tree, List<GameObject> list_pieces){

        // Get the factors from input setup
        double heuristic_min_rect_factor = System.Double.Parse(this.field_min_rect_factor.text);
        // Both factors are parsed with the current culture on every call. Empty or non-numeric
        // text throws FormatException.
        double heuristic_sq_area_factor = System.Double.Parse(this.field_sq_factor.text);

        // Sums the area of every piece, so the ratio below measures material use only if the
        // chromosome holds each piece exactly once.
        double total_pieces_area = 0;
        double width, height;
        foreach (var x in list_pieces){
            width = x.GetComponent<RectTransform>().rect.width;
            height = x.GetComponent<RectTransform>().rect.height;
            total_pieces_area = total_pieces_area + (width * height);
        }

        // Obtaining combined width and height
        double total_width = tree.rect.w;
        double total_height = tree.rect.h;

        // Example: pieces totalling 1200 in a 40x40 box give 1200/1600 = 0.75 material use and a
        // squareness of 1.0. With both factors at 1, the fitness is 1.75. A zero width or height
        // divides by zero and yields infinity or NaN rather than throwing.
        double bounding_area = total_width * total_height;


        // Calculate fitness, get area, adapt them with factors and assign the result
        double material_area_ratio = total_pieces_area / bounding_area;

        // The closer to 1 is the heuristic, the better is the solution
        double width_height_ratio = Math.Min(total_width, total_height) / Math.Max(total_width, total_height);
        double final_fitness = ((material_area_ratio) * heuristic_min_rect_factor) +
                                width_height_ratio * heuristic_sq_area_factor;

        chr.fitness = final_fitness;
    }

    public void calculate_and_set_fitness_old (Chromosome chr, Rectangle_Node tree){

        if (chr.gen_list.Count < 2)
            throw new System.InvalidOperationException("It is not possible to calculate the fitness of an empty chromosome. Are you forgetting its initialization?");

        // Smaller and squarer boxes score higher: fitness = (min/max) / (2 x area) x 10^6. A 40x40
        // box scores 1/1600 x 1/2 x 10^6 = 312.5.
        float width = tree.rect.w;
        float height = tree.rect.h;

        float total_area = width * height;

        // As we need to get min value, and min value is determined by high value of getting it UPWARDS in the fraction,
        // we invert it
        // The area ideal situation would be perfect squares of all rectangles
        double area_fitness = 1f / total_area;


        // In the other hand, it fits better a bounding square than a bounding rectangle
        float rect_fitness = Math.Min(width,height) / Math.Max(width, height);

        // Combine and FITNESS IS SELECTED
        area_fitness = area_fitness * rect_fitness/2;
        area_fitness *= Math.Pow(10, 6);

        chr.fitness = area_fitness;

    }

    public void button_start_process_onClick(){

        // Getting pieces rectangles to work with from other window
        this.list_pieces = GameObject.Find("Script_Holder").GetComponent<App_Script>().list_pieces;
        // Every GameObject.Find here needs an object named Script_Holder carrying an App_Script;
        // otherwise these lines throw NullReferenceException.
        this.canvas_problem_setup_window.enabled = false;
		this.canvas_genetic_results_window.enabled = true;

        // Get the global dimensions of the sheet material
        this.current_sheet_width = GameObject.Find("Script_Holder").GetComponent<App_Script>().current_sheet_width;
        this.current_sheet_height = GameObject.Find("Script_Holder").GetComponent<App_Script>().current_sheet_height;

        // Getting the panel containing the sheet to rebuild it at another place in UI
        GameObject panel_canvas_sheet = GameObject.Find("Script_Holder").GetComponent<App_Script>().panel_canvas_sheet;
        float width_prefab_panel = panel_canvas_sheet.GetComponent<RectTransform>().rect.width;
        float height_prefab_panel = panel_canvas_sheet.GetComponent<RectTransform>().rect.height;

        // Button constructions
        this.my_button.onClick.AddListener(() => {

            my_button_onClick();
        });

        // All result-window buttons are wired in this method, so by the time any of them is
        // clicked, list_pieces and my_population are set.
        this.button_compute_next_generation.onClick.AddListener(() => {

            button_compute_next_generation_onClick();

        });

        this.button_compute_50_generations.onClick.AddListener(() => {

            button_compute_50_generations_onClick();

        });

        this.button_debug_population.onClick.AddListener(() => {

            button_debug_population_onClick();

        });
        this.button_compute_until_change.onClick.AddListener(() => {

            button_compute_until_change_onClick();

        });

        // Assign the prefab panel dimensions to the resulting window panel
        this.panel_canvas_sheet_process_window.GetComponent<RectTransform>().sizeDelta = new Vector2(width_prefab_panel, height_prefab_panel);

        this.panel_sheet_process_window.GetComponent<RectTransform>().sizeDelta = new Vector2(current_sheet_width,  current_sheet_height);

        // Initialize GENERATION-TIMER
        time_elapsed = 0;

        // Create population and generation of assigned size
        int gene_length = list_pieces.Count*2 - 1;

        // n pieces need n-1 operators to join them, so gene_length is 2n-1; 9 pieces give 17
        // genes. Parse throws FormatException on an empty or non-numeric field.
        my_population = new Population(
            System.Double.Parse(field_mutation_chance.text),
            System.Int32.Parse(field_population_size.text),
            gene_length
        );

        this.my_population.generation = 0;


        foreach (var population_items in this.my_population.population_list){
            this.calculate_chromosome_phenotype_and_set_phenotype (population_items);
        }

        // Sorting the population once built
        this.my_population.sort_population_by_fitness();
        // Read after sorting, so index 0 is the best. A population size of 0 makes this index
        // throw.
        this.text_fitness_of_best.text = "Fitness: " + this.my_population.population_list[0].fitness;


        // Draw the best solution of the population by FITNESS
        Chromosome best_chromosome = this.my_population.population_list[0];
        draw_pieces(best_chromosome.get_phenotype(), this.panel_sheet_process_window);

    }

    public void my_button_onClick(){

        // Manual chromosome
        Chromosome my_chromosome;
        // A fixed postfix layout using pieces 1 to 9 (9 pieces, 8 operators), so list_pieces needs
        // at least 9 entries.
        List<String> ch_gen = new List<String>();
        ch_gen.Add("1");
        ch_gen.Add("5");
        ch_gen.Add("H");
        ch_gen.Add("7");
        ch_gen.Add("6");
        ch_gen.Add("V");
        ch_gen.Add("2");
        ch_gen.Add("H");
        ch_gen.Add("4");
        ch_gen.Add("H");
        ch_gen.Add("V");
        ch_gen.Add("9");
        ch_gen.Add("8");
        ch_gen.Add("V");
        ch_gen.Add("3");
        ch_gen.Add("V");
        ch_gen.Add("H");
        my_chromosome = new Chromosome(ch_gen);


        // Load Rectangle heap <Stack> from Chromosome
        node_Stack = new Stack<Rectangle_Node>();
        this.build_stack_from_chromosome(my_chromosome.gen_list);
        Rectangle_Node fatherRoot = this.node_Stack.Pop();
        this.calculate_positions(fatherRoot);

        // Measure usability
        calculate_and_set_fitness(my_chromosome, fatherRoot, this.list_pieces);
        my_chromosome.fitness = my_chromosome.fitness * Math.Pow(10, 6);

        draw_pieces(fatherRoot, panel_sheet_process_window);
    }


    public void button_compute_50_generations_onClick (){

        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        // Runs 1000 generations per click. Each generation is re-evaluated because crossover sets
        // no fitness and the next roulette reads it. The labels only redraw after the method
        // returns, since all generations run within one frame.
        for (int i=0; i<1000; i++){

            this.my_population.compute_one_generation();
            this.text_generation_number.text = "Generation " + this.my_population.generation;

            foreach (var population_items in this.my_population.population_list){
                this.calculate_chromosome_phenotype_and_set_phenotype (population_items);
            }

            // Sorting makes index 0 the best for the elitism of the next generation, and in the
            // end for the label and the drawing.
            this.my_population.sort_population_by_fitness();
        }

        stopwatch.Stop();
        long time = stopwatch.ElapsedMilliseconds;
        this.text_time.text = "Time: " + time + " ms.";
        this.text_fitness_of_best.text = "Fitness: " + this.my_population.population_list[0].fitness;




        // Draw the best solution of the population by FITNESS
        Chromosome best_chromosome = this.my_population.population_list[0];
        draw_pieces(best_chromosome.get_phenotype(), this.panel_sheet_process_window);
    }

    public void button_debug_population_onClick (){
        for (int i=0; i<this.my_population.population_list.Count; i++)
            Debug.Log("Chromosome number " + i + ": FITNESS = " + this.my_population.population_list[i].fitness + ", GENOTYPE -> " + Utilities.list_toString(this.my_population.population_list[i].gen_list));
    }
    
    public void button_compute_next_generation_onClick(){


        this.my_population.compute_one_generation();
        this.text_generation_number.text = "Generation " + this.my_population.generation;

        // Started after compute_one_generation, so only evaluation and sorting are timed; this
        // method never shows the result.
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        foreach (var population_items in this.my_population.population_list){
            this.calculate_chromosome_phenotype_and_set_phenotype (population_items);
        }


        this.my_population.sort_population_by_fitness();

        stopwatch.Stop();
        long time = stopwatch.ElapsedMilliseconds;
        this.text_fitness_of_best.text = "Fitness: " + this.my_population.population_list[0].fitness;

        Chromosome best_chromosome = this.my_population.population_list[0];
        this.node_Stack = new Stack<Rectangle_Node>();
        this.build_stack_from_chromosome(best_chromosome.gen_list);
        Rectangle_Node fatherRoot = this.node_Stack.Pop();
        this.calculate_positions(fatherRoot);

        this.calculate_and_set_fitness(best_chromosome, fatherRoot, this.list_pieces);
        this.draw_pieces(fatherRoot, panel_sheet_process_window);
    }

    
    public void button_compute_until_change_onClick(){


        double best_gen1 = this.my_population.population_list[0].fitness;
        double best_gen2 = this.my_population.population_list[0].fitness; //MUST BE == best_gen1 to work
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        // Stops at the first generation whose top fitness differs from the starting value by any
        // amount, using exact double comparison, or after 10000 generations.
        for (int i=0; best_gen1 == best_gen2 && i<10000; i++){

            this.my_population.compute_one_generation();
            this.text_generation_number.text = "Generation " + this.my_population.generation;


            foreach (var population_items in this.my_population.population_list){
                this.calculate_chromosome_phenotype_and_set_phenotype (population_items);
            }

            this.my_population.sort_population_by_fitness();
            best_gen2 = this.my_population.population_list[0].fitness;
        }

        stopwatch.Stop();
        long time = stopwatch.ElapsedMilliseconds;
        this.text_time.text = "Time: " + time + " ms.";

        this.text_fitness_of_best.text = "Fitness: " + this.my_population.population_list[0].fitness;
        draw_pieces(this.my_population.population_list[0].get_phenotype(), this.panel_sheet_process_window);
    }
}
