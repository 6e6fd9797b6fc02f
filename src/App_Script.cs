/*
 * Lets the user set the size and colour of a template piece, then packs copies of it onto a
 * resizable sheet using a binary tree that splits the free space. Adding a piece clones the
 * template and asks the tree under start_node for a free node of the piece's size. The clone moves
 * to that node's corner, or it is destroyed when no node fits. Resizing the sheet calls rearrange,
 * which builds a fresh tree and reinserts every listed piece in the order it was added, hiding any
 * that no longer fit. The capacity text is computed from current_sheet_width, current_sheet_height
 * and the pieces shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Position and size of an area, with x, y as its upper-left corner in the sheet's local space,
/// where y decreases downward as Node's splits use it.
/// </summary>
public class Rectangle
{

    /// <summary>
    /// Set and read only through set_id and get_id.
    /// </summary>
    private int id;
    public float x, y, w, h;

    public Rectangle(float x, float y, float w, float h)
    {
        this.x = x;
        this.y = y;
        this.w = w;
        this.h = h;
    }

    public void set_id(int id) 
    {
        this.id = id;
    }

    public int get_id()
    {
        return this.id;
    }

    /// <summary>
    /// True when this rectangle's width and height are each no larger than outer's; positions are
    /// not compared. Example: 25x25 fits in 25x420 but not in 20x420.
    /// </summary>
    public bool fits_in(Rectangle outer)
    {
        return outer.w >= this.w && outer.h >= this.h;
    }

    public bool same_size_as(Rectangle other)
    {
        // Exact float equality on both sides; insert_rect uses it to decide when a free node is
        // claimed whole instead of split.
        return this.w == other.w && this.h == other.h;
    }
}

/// <summary>
/// One node of the free-space tree. A leaf holds a free or claimed area; a split node has left and
/// right children, created together, that partition its rect, and its own filled flag is no longer
/// checked.
/// </summary>
public class Node
{
    public Node left, right;
    public Rectangle rect;
    /// <summary>
    /// Set only when a leaf is claimed by a piece of exactly its size; it is never reset, because a
    /// fresh tree is built instead.
    /// </summary>
    public bool filled;

    public Node()
    {
        left = null;
        right = null;
        rect = null;
        filled = false;
    }

    /// <summary>
    /// Returns the leaf that now holds rect, or null if no free leaf below this node can take it.
    /// Split nodes try the left subtree first, then the right. A free leaf larger than rect is
    /// split in two and rect goes to the left part, which is sized to contain it, so that recursive
    /// call always ends in a leaf of exactly rect's size. The x and y of rect are ignored; the
    /// returned node's rect gives the position.
    /// </summary>
    public Node insert_rect(Rectangle rect)
    {
        if (this.left != null)
        {
            Node inserted_node = left.insert_rect(rect);
            if (inserted_node != null)
            {
                return inserted_node;
            }
            //Even if the left one was not successfully filled, we can fill it with the right child node
            return right.insert_rect(rect);

        }

        //This node has no children, it is time to check if this one is full or not
        if (this.filled)
        {
            return null; //This filled is just register wether this node is full or not.
        }

        // this.rect is the node's own area, while rect is the piece being placed; the parameter
        // shadows the field.
        if (!rect.fits_in(this.rect))
        {
            return null; //It does not fit
        }

        if (rect.same_size_as(this.rect))
        {
            //I am going to do a give-me-back mechanism
            this.filled = true;
            return this;
        }

        //This node is not filled, the rectangle fits in it and it is not the same size as the current node
        //The system has to decide between the splitting horizontally or vertically
        //The criteria used is the remaining length in each direction.
        float dw = this.rect.w - rect.w; //This is the remaining capacity in the X axis if the piece is fit in this node.
        float dh = this.rect.h - rect.h; //Otherwise, this is the remaining capacity in the Y axis if the piece is assigned here.
        Rectangle r = this.rect;
        left = new Node(); //Just initializing
        right = new Node(); //Just initializing
        // Example on a 600x420 sheet with a 25x25 piece: dw = 575 > dh = 395, so the root splits
        // into a 25x420 column at (0,0) and a 575x420 remainder at (25,0). The column then has dw
        // = 0 and dh = 395, so it splits into 25x25 at (0,0) and 25x395 at (0,-25), and the 25x25
        // leaf is filled. A tie (dw == dh) takes the top/bottom branch.
        if (dw > dh) 
        {
            Debug.Log("Split into left and right. Putting the rect on the left");
            left.rect = new Rectangle(r.x, r.y, rect.w, r.h);
            right.rect = new Rectangle(r.x + rect.w, r.y, r.w - rect.w, r.h);
        }
        else
        {
            Debug.Log("Split into top and bottom, putting rect on top");
            left.rect = new Rectangle(r.x, r.y, r.w, rect.h);
            // The lower part starts rect.h below the top, because y decreases downward.
            right.rect = new Rectangle(r.x, r.y - rect.h, r.w, r.h - rect.h);
        }
        // Only the left child receives rect; right stays a free leaf for later pieces.
        return left.insert_rect(rect);


    }


}

public class App_Script : MonoBehaviour
{
    /// <summary>
    /// Input fields and scrollbars clamp piece and sheet sizes to these ranges, in the same local
    /// units as the panels' sizeDelta.
    /// </summary>
    private const float MIN_PIECE_HEIGHT = 25f, MAX_PIECE_HEIGHT = 125f;
    private const float MIN_PIECE_WIDTH = 25f, MAX_PIECE_WIDTH = 125f;

    private const float MIN_SHEET_HEIGHT = 200f, MAX_SHEET_HEIGHT = 420f;
    private const float MIN_SHEET_WIDTH = 320f, MAX_SHEET_WIDTH = 600f;

    /// <summary>
    /// Every piece that fitted when it was added, in the order added. Pieces that later fail to fit
    /// are hidden but kept, so rearrange tries them again, and this order decides who gets space
    /// first.
    /// </summary>
    public List<GameObject> list_pieces = new List<GameObject>();

    public Text text_population_size;
    public Slider slider_population_size;

    public Canvas canvas_starting_window;
    public Button button_starting_window;

    public Canvas canvas_problem_setup_window;

    public GameObject panel_piece_canvas;

    public Scrollbar scrollbar_piece_width;
    public Scrollbar scrollbar_piece_height;

    /// <summary>
    /// Template piece: the size and colour controls edit it, and button_add_piece_onClick clones
    /// it.
    /// </summary>
    public GameObject panel_piece;

    public InputField inputField_piece_height;
    public InputField inputField_piece_width;

    public Text text_restriction_comment_height;
    public Text text_restriction_comment_width;

    public Text text_piece_area;

    public Slider slider_RGB_R;
    public Slider slider_RGB_G;
    public Slider slider_RGB_B;

    public Button button_add_piece;

    public GameObject panel_canvas_sheet;
    public GameObject panel_sheet;

    public Scrollbar scrollbar_canvas_sheet_width;
    public Scrollbar scrollbar_canvas_sheet_height;

    public InputField inputField_sheet_height;
    public InputField inputField_sheet_width;

    public Text text_restriction_comment_height_sheet;
    public Text text_restriction_comment_width_sheet;

    public Text text_sheet_area;
    public Text text_sheet_remaining_capacity;
    /// <summary>
    /// Sheet size as last set by the sheet scrollbars; used only for the capacity total.
    /// </summary>
    public float current_sheet_width;
    public float current_sheet_height;
    public Text text_warning;

    public Button button_help_at_warning;
    public GameObject panel_warning_and_help;

    public Button button_sheet_clear;
    public Button button_sheet_rearrange;


    /// <summary>
    /// Root of the free-space tree. Its rect has to match the sheet size, so it is replaced
    /// whenever the sheet is cleared or rearranged.
    /// </summary>
    Node start_node = new Node();
    /// <summary>
    /// Set to true here; when true, each change of a sheet scrollbar rebuilds the layout with
    /// rearrange.
    /// </summary>
    bool automatic_rearrange_upon_resize = true;
    
    // Use this for initialization
    void Start() 
    {
        Screen.SetResolution(1210, 658, false);
        text_population_size.text = "Population size: 50";

        slider_population_size.onValueChanged.AddListener(delegate { ValueChangeAction(); });
        button_starting_window.onClick.AddListener(() => starting_window_button_Clicked_Action());

        scrollbar_piece_height.onValueChanged.AddListener(delegate { scrollbar_piece_height_onValueChanged(); });
        scrollbar_piece_width.onValueChanged.AddListener(delegate { scrollbar_piece_width_onValueChanged(); });

        inputField_piece_height.onEndEdit.AddListener(delegate { inputField_piece_height_onEndEdit(); });
        inputField_piece_width.onEndEdit.AddListener(delegate { inputField_piece_width_onEndEdit(); });

        button_add_piece.onClick.AddListener(() => button_add_piece_onClick());

        scrollbar_canvas_sheet_height.onValueChanged.AddListener(delegate { scrollbar_canvas_sheet_height_onValueChanged(); });
        scrollbar_canvas_sheet_width.onValueChanged.AddListener(delegate { scrollbar_canvas_sheet_width_onValueChanged(); });

        slider_RGB_R.onValueChanged.AddListener(delegate { slider_RGB_R_onValueChanged(); });
        slider_RGB_G.onValueChanged.AddListener(delegate { slider_RGB_G_onValueChanged(); });
        slider_RGB_B.onValueChanged.AddListener(delegate { slider_RGB_B_onValueChanged(); });

        inputField_sheet_height.onEndEdit.AddListener(delegate { inputField_sheet_height_onEndEdit(); });
        inputField_sheet_width.onEndEdit.AddListener(delegate { inputField_sheet_width_onEndEdit(); });

        button_sheet_clear.onClick.AddListener(() => button_sheet_clear_onClick());
        button_sheet_rearrange.onClick.AddListener(() => button_sheet_rearrange_onClick());


        // The input fields start at the smallest piece and the largest sheet; the scrollbar values
        // are not set here.
        inputField_piece_height.text = MIN_PIECE_HEIGHT.ToString();
        inputField_piece_width.text = MIN_PIECE_WIDTH.ToString();

        inputField_sheet_height.text = MAX_SHEET_HEIGHT.ToString();
        inputField_sheet_width.text = MAX_SHEET_WIDTH.ToString();

        text_restriction_comment_height.text = "Between " + MIN_PIECE_HEIGHT + " and " + MAX_PIECE_HEIGHT;
        text_restriction_comment_width.text = "Between " + MIN_PIECE_WIDTH + " and " + MAX_PIECE_WIDTH;

        text_restriction_comment_height_sheet.text = "Between " + MIN_SHEET_HEIGHT + " and " + MAX_SHEET_HEIGHT;
        text_restriction_comment_width_sheet.text = "Between " + MIN_SHEET_WIDTH + " and " + MAX_SHEET_WIDTH;

        text_piece_area.text = "Area: " + (MIN_PIECE_HEIGHT * MIN_PIECE_WIDTH);

        this.panel_warning_and_help.SetActive(false);
        this.text_warning.text = "Warning: There are one or more pieces that do not fit in the current conditions";
        // Starts at 600 x 420 = 252000 free out of 252000, matching the empty sheet at its largest
        // size.
        this.text_sheet_remaining_capacity.text = "Capacity: " + (MAX_SHEET_WIDTH * MAX_SHEET_HEIGHT) + " / " + (MAX_SHEET_WIDTH * MAX_SHEET_HEIGHT) + "  ( 100.00 % )";

        //Initializing the redimensionable elements in the application
        panel_piece_canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(MAX_PIECE_WIDTH, MAX_PIECE_HEIGHT);
        scrollbar_piece_width.GetComponent<RectTransform>().sizeDelta = new Vector2(MAX_PIECE_WIDTH, 10);
        scrollbar_piece_height.GetComponent<RectTransform>().sizeDelta = new Vector2(10, MAX_PIECE_HEIGHT);

        scrollbar_canvas_sheet_width.GetComponent<RectTransform>().sizeDelta = new Vector2(310, 10);
        scrollbar_canvas_sheet_height.GetComponent<RectTransform>().sizeDelta = new Vector2(10, 240);
        // The outer sheet canvas is 15 larger in each direction than the sheet itself.
        panel_canvas_sheet.GetComponent<RectTransform>().sizeDelta = new Vector2(MAX_SHEET_WIDTH + 15, MAX_SHEET_HEIGHT + 15);
        panel_sheet.GetComponent<RectTransform>().sizeDelta = new Vector2(MAX_SHEET_WIDTH, MAX_SHEET_HEIGHT);
        // The tree root takes the sheet's size as read back from its RectTransform after the
        // sizeDelta above.
        start_node.rect = new Rectangle(0, 0, panel_sheet.GetComponent<RectTransform>().rect.width, panel_sheet.GetComponent<RectTransform>().rect.height);

        panel_piece.GetComponent<RectTransform>().sizeDelta = new Vector2(MIN_PIECE_WIDTH, MIN_PIECE_HEIGHT);

        current_sheet_width = MAX_SHEET_WIDTH;
        current_sheet_height = MAX_SHEET_HEIGHT;

        panel_sheet.GetComponent<RectTransform>().sizeDelta = new Vector2(MAX_SHEET_WIDTH, MAX_SHEET_HEIGHT);

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ValueChangeAction()
    {
        text_population_size.text = "Population size: " + slider_population_size.value;
    }

    public void starting_window_button_Clicked_Action()
    {
        // Hides the start canvas and shows the setup canvas.
        canvas_starting_window.enabled = false;
        canvas_problem_setup_window.enabled = true;
    }

    public void scrollbar_piece_height_onValueChanged()
    {
        //Ahora hemos de calcular el nuevo valor...
        float min_to_max_ratio = MIN_PIECE_HEIGHT / MAX_PIECE_HEIGHT;
        // Maps scrollbar value v in 0..1 linearly onto MIN..MAX: (v * (1 - 25/125) + 25/125) * 125
        // = 25 + 100v, so v = 0.5 gives 75.
        float value_in_pixels = ( ( (scrollbar_piece_height.value) * (1 - min_to_max_ratio) + min_to_max_ratio) *  MAX_PIECE_HEIGHT);

        inputField_piece_height.text = value_in_pixels.ToString();
        RectTransform rectTransform = panel_piece.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, value_in_pixels);

        // The area uses the panel's current width with the new height.
        text_piece_area.text = "Area: " + (rectTransform.rect.width * value_in_pixels);
    }

    public void scrollbar_piece_width_onValueChanged()
    {
        float min_to_max_ratio = MIN_PIECE_WIDTH / MAX_PIECE_WIDTH;
        float value_in_pixels = (((scrollbar_piece_width.value) * (1 - (min_to_max_ratio)) + min_to_max_ratio) * MAX_PIECE_WIDTH);

        inputField_piece_width.text = value_in_pixels.ToString();
        RectTransform rectTransform = panel_piece.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(value_in_pixels, rectTransform.rect.height);

        text_piece_area.text = "Area: " + (rectTransform.rect.height * value_in_pixels);


    }

    public void inputField_piece_height_onEndEdit()
    {
        try
        {
            // Convert.ToInt32 throws on text that is not a whole number, such as "75.5", and the
            // catch then leaves the size and the scrollbar unchanged.
            int input_value_inpixels = Convert.ToInt32(inputField_piece_height.text);
            if (input_value_inpixels < MIN_PIECE_HEIGHT)
            {
                // Values outside 25..125 are clamped, and the field is rewritten to the bound.
                input_value_inpixels = (int)MIN_PIECE_HEIGHT;
                inputField_piece_height.text = MIN_PIECE_HEIGHT.ToString();
            }
            if (input_value_inpixels > MAX_PIECE_HEIGHT)
            {
                input_value_inpixels = (int)MAX_PIECE_HEIGHT;
                inputField_piece_height.text = MAX_PIECE_HEIGHT.ToString();
            }

            // Inverse of the scrollbar mapping: 25 -> 0, 125 -> 1.
            scrollbar_piece_height.value = (input_value_inpixels - MIN_PIECE_HEIGHT) / (MAX_PIECE_HEIGHT - MIN_PIECE_HEIGHT);
            RectTransform rectTransform = panel_piece.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, input_value_inpixels);
        }
        catch (Exception e)
        {
            // The field keeps the rejected text.
            Console.WriteLine("El valor introducido no es válido");
        }
    }

    public void inputField_piece_width_onEndEdit()
    {
        try
        {
            int input_value_in_pixels = Convert.ToInt32(inputField_piece_width.text);
            if (input_value_in_pixels < MIN_PIECE_WIDTH)
            {
                input_value_in_pixels = (int)MIN_PIECE_WIDTH;
                inputField_piece_width.text = MIN_PIECE_WIDTH.ToString();
            }
            if (input_value_in_pixels > MAX_PIECE_WIDTH)
            {
                input_value_in_pixels = (int)MAX_PIECE_WIDTH;
                inputField_piece_width.text = MAX_PIECE_WIDTH.ToString();
            }

            // Same inverse as for height.
            scrollbar_piece_width.value = (input_value_in_pixels - MIN_PIECE_WIDTH) / (MAX_PIECE_WIDTH - MIN_PIECE_WIDTH);
            RectTransform rectTransform = panel_piece.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(input_value_in_pixels, rectTransform.rect.height);
        }
        catch (Exception e)
        {
            Console.WriteLine("El valor introducido no es válido");
        }
    }

    public void inputField_sheet_height_onEndEdit()
    {
        try
        {
            int input_value_inpixels = Convert.ToInt32(inputField_sheet_height.text);
            if (input_value_inpixels < MIN_SHEET_HEIGHT)
            {
                input_value_inpixels = (int)MIN_SHEET_HEIGHT;
                inputField_sheet_height.text = MIN_SHEET_HEIGHT.ToString();
            }
            if (input_value_inpixels > MAX_SHEET_HEIGHT)
            {
                input_value_inpixels = (int)MAX_SHEET_HEIGHT;
                inputField_sheet_height.text = MAX_SHEET_HEIGHT.ToString();
            }

            // Example: 310 gives (310 - 200) / 220 = 0.5. Setting the scrollbar value raises its
            // onValueChanged when the value changes, and that handler resets the tree root and can
            // call rearrange.
            scrollbar_canvas_sheet_height.value = (input_value_inpixels - MIN_SHEET_HEIGHT) / (MAX_SHEET_HEIGHT - MIN_SHEET_HEIGHT);
            RectTransform rectTransform = panel_sheet.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, input_value_inpixels);
        }
        catch (Exception e )
        {
            Console.WriteLine("El valor introducido no es válido");
        }
    }

    public void inputField_sheet_width_onEndEdit()
    {
        try
        {
            int input_value_in_pixels = Convert.ToInt32(inputField_sheet_width.text);
            if (input_value_in_pixels < MIN_SHEET_WIDTH)
            {
                input_value_in_pixels = (int)MIN_SHEET_WIDTH;
                inputField_sheet_width.text = MIN_SHEET_WIDTH.ToString();
            }
            if (input_value_in_pixels > MAX_SHEET_WIDTH)
            {
                input_value_in_pixels = (int)MAX_SHEET_WIDTH;
                inputField_sheet_width.text = MAX_SHEET_WIDTH.ToString();
            }

            scrollbar_canvas_sheet_width.value = (input_value_in_pixels - MIN_SHEET_WIDTH) / (MAX_SHEET_WIDTH - MIN_SHEET_WIDTH);
            RectTransform rectTransform = panel_sheet.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(input_value_in_pixels, rectTransform.rect.height);
        }
        catch (Exception e)
        {
            Console.WriteLine("El valor introducido no es válido");
        }
    }

    public void scrollbar_canvas_sheet_height_onValueChanged()
    {
        RectTransform rectTransform = panel_sheet.GetComponent<RectTransform>();

        float min_to_max_ratio = MIN_SHEET_HEIGHT / MAX_SHEET_HEIGHT;

        // Equals 200 + 220v, so v = 0.5 gives 310.
        float value_in_pixels = ( ( (scrollbar_canvas_sheet_height.value) * (1 - min_to_max_ratio) + min_to_max_ratio) * MAX_SHEET_HEIGHT);

        inputField_sheet_height.text = value_in_pixels.ToString();
        rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, value_in_pixels);

        // The root is replaced with an empty tree of the new size, so earlier placements are
        // forgotten until rearrange reinserts the pieces.
        start_node.rect = new Rectangle(0, 0, panel_sheet.GetComponent<RectTransform>().rect.width, value_in_pixels);
        current_sheet_height = value_in_pixels;

        update_capacity_text();

        if (automatic_rearrange_upon_resize)
        {
            rearrange();
        }
    }

    public void scrollbar_canvas_sheet_width_onValueChanged()
    {
        RectTransform rectTransform = panel_sheet.GetComponent<RectTransform>();

        float min_to_max_ratio = MIN_SHEET_WIDTH / MAX_SHEET_WIDTH;

        // Equals 320 + 280v, so v = 0.5 gives 460.
        float value_in_pixels = (((scrollbar_canvas_sheet_width.value) * (1 - min_to_max_ratio) + min_to_max_ratio) * MAX_SHEET_WIDTH);

        inputField_sheet_width.text = value_in_pixels.ToString();
        rectTransform.sizeDelta = new Vector2(value_in_pixels, rectTransform.rect.height);


        // Unlike the height handler, this one does not resize the root; rearrange does it through
        // clear_sheet.
        current_sheet_width = value_in_pixels;
        update_capacity_text();

        if (automatic_rearrange_upon_resize)
        {
            rearrange();
        }
       
    }

    /// <summary>
    /// Places one new piece without moving the ones already placed, so a piece can fail here yet
    /// fit after a rearrange.
    /// </summary>
    public void button_add_piece_onClick()
    {
        Debug.Log("Size of sheet canvas -> Width:" + panel_sheet.GetComponent<RectTransform>().rect.width + "... Height: " + panel_sheet.GetComponent<RectTransform>().rect.height);

        //INITIALIZE THE NEW PIECE OBJECT*********************************
        GameObject new_piece = Instantiate(panel_piece);
        new_piece.transform.SetParent(panel_sheet.transform);
        // The label is one more than the number of pieces kept so far; a piece destroyed below
        // uses no number.
        set_tag_to_piece(new_piece, list_pieces.Count + 1);
        //INITIALIZE THE NEW PIECE OBJECT*********************************

        //INITIALIZE THE NEW RECTANGLE OBJECT*********************************
        Rectangle inserted_rect = new Rectangle(0, 0, new_piece.GetComponent<RectTransform>().rect.width, new_piece.GetComponent<RectTransform>().rect.height);
        // A null result means the piece does not fit. The piece object is then destroyed and not
        // added to list_pieces.
        Node new_node = start_node.insert_rect(inserted_rect);
        if (new_node != null)
        {
            Rectangle node_rect = new_node.rect;
            // The node's upper-left corner becomes the piece's local position inside the sheet.
            new_piece.transform.localPosition = new Vector2(node_rect.x, node_rect.y); 
            list_pieces.Add(new_piece);
            Debug.Log("The added piece has its starting point at: ( " + node_rect.x + ", " + node_rect.y + "), its upper-right corner at " + get_upper_right_position(new_piece) + ", its lower-left corner at " + get_lower_left_position(new_piece) + ", and its lower-right corner at " + get_lower_right_position(new_piece));
        }
        else
        {
            // Destroying the clone also removes its id label child.
            Destroy(new_piece);
        }

        //INITIALIZE THE NEW RECTANGLE OBJECT*********************************
        update_capacity_text();

    }
    
    /// <summary>
    /// These corner helpers treat localPosition as the upper-left corner, with y decreasing
    /// downward. Example: a 50x30 piece at (25, -25) has its lower-right corner at (75, -55).
    /// </summary>
    public Vector2 get_upper_left_position(GameObject piece)
    {
        Vector3 point = piece.transform.localPosition;
        return new Vector2(point.x, piece.transform.localPosition.y);
    }

    public Vector2 get_upper_right_position(GameObject piece)
    {
        Vector3 point = piece.transform.localPosition;
        return new Vector2(point.x + piece.GetComponent<RectTransform>().rect.width, piece.transform.localPosition.y);
    }

    public Vector2 get_lower_left_position(GameObject piece)
    {
        Vector3 point = piece.transform.localPosition;
        return new Vector2(point.x, piece.transform.localPosition.y - piece.GetComponent<RectTransform>().rect.height);
    }

    public Vector2 get_lower_right_position(GameObject piece)
    {
        Vector3 point = piece.transform.localPosition;
        return new Vector2(point.x + piece.GetComponent<RectTransform>().rect.width, piece.transform.localPosition.y - piece.GetComponent<RectTransform>().rect.height);
    }

    //Manage the colour of the piece... Piece's R,G and B components are driven by the following three methods: (change their final behavour to what the sliders values are)

    public void slider_RGB_R_onValueChanged()
    {
        // Only the template's colour changes; pieces already added keep theirs, and later clones
        // copy the new colour.
        Image imageRenderer = panel_piece.GetComponent<Image>();
        imageRenderer.color = new Color(slider_RGB_R.value, imageRenderer.color.g, imageRenderer.color.b);
    }

    public void slider_RGB_G_onValueChanged()
    {
        Image imageRenderer = panel_piece.GetComponent<Image>();
        imageRenderer.color = new Color(imageRenderer.color.r, slider_RGB_G.value, imageRenderer.color.b);
    }

    public void slider_RGB_B_onValueChanged()
    {
        Image imageRenderer = panel_piece.GetComponent<Image>();
        imageRenderer.color = new Color(imageRenderer.color.r, imageRenderer.color.g, slider_RGB_B.value);
    }

    public void update_capacity_text()
    {
        // Example: a 600x420 sheet with one 25x25 piece shown gives 252000 - 625 = 251375 free,
        // and 251375 / 252000 = 99.75 %.
        float total_capacity = current_sheet_width * current_sheet_height;
        float used_capacity = 0;
        foreach (GameObject go in list_pieces)
        {
            if (go.activeSelf)
            {
                used_capacity += go.GetComponent<RectTransform>().rect.width * go.GetComponent<RectTransform>().rect.height;
            }
        }
        float remaining_capacity = total_capacity - used_capacity;
        // A fraction of 0..1 shown as a percentage. Only the pieces shown on the sheet count;
        // hidden ones take no room.
        float percentage_remaining_capacity = remaining_capacity / total_capacity;

        text_sheet_remaining_capacity.text = "Capacity: " + remaining_capacity + " / " + total_capacity + "  ( " + string.Format("{0:0.00}", percentage_remaining_capacity * 100) + " % )";
    }

    /// <summary>
    /// Rebuilds the layout from scratch. clear_sheet hides every piece and makes an empty root of
    /// the sheet's size, then each piece in list_pieces is reinserted in order and either shown at
    /// its node or left hidden.
    /// </summary>
    public void rearrange()
    {
        //We have boolean variables to control some behavours in an if-statement bellow
        bool has_been_all_pieces_insertion_success = true;
        
        //First thing we have to do is to clear the sheet.
        clear_sheet();

        foreach (GameObject go in list_pieces)
        {
            Rectangle inserted_rect = new Rectangle(0, 0, go.GetComponent<RectTransform>().rect.width, go.GetComponent<RectTransform>().rect.height);
            Node new_node = start_node.insert_rect(inserted_rect);
            if (new_node != null)
            {
                Rectangle node_rect = new_node.rect;
                go.transform.localPosition = new Vector2(node_rect.x, node_rect.y);
                // A piece hidden by an earlier rearrange is shown again if it now fits.
                go.SetActive(true);
            }
            else //This means that the object can not be committed into the sheet... Because of its size
            {
                panel_warning_and_help.SetActive(true);
                go.SetActive(false);
                has_been_all_pieces_insertion_success = false;
            }

            // The flag turns false at the first failure and stays false, so the warning is hidden
            // only while every piece so far has fitted, and it stays shown after any failure.
            if (has_been_all_pieces_insertion_success)
            {
                //In case the loop completed successfully, disable the warning text...
                panel_warning_and_help.SetActive(false);
            }
        }
        // The pieces shown may have changed, so the capacity is counted again.
        update_capacity_text();
    }

    /// <summary>
    /// Hides the pieces but keeps them in list_pieces; only the free-space tree is reset.
    /// </summary>
    public void clear_sheet()
    {
        foreach (GameObject go in list_pieces)
        {
             go.SetActive(false);
        }

        // A new Node replaces the whole tree, discarding every filled leaf.
        start_node = new Node();
        start_node.rect = new Rectangle(0, 0, panel_sheet.GetComponent<RectTransform>().rect.width, panel_sheet.GetComponent<RectTransform>().rect.height);

        panel_warning_and_help.SetActive(false); //Ensure that the warning is clear.
    }

    public void button_sheet_clear_onClick()
    {
        // Leaves an empty list, so the capacity returns to the full sheet and rearrange has
        // nothing to place.
        clear_sheet();
        // The pieces are destroyed before the list is emptied.
        foreach (GameObject go in list_pieces)
        {
            Destroy(go);
        }
        list_pieces.Clear();
        update_capacity_text();
    }

    public void button_sheet_rearrange_onClick()
    {
        rearrange();
    }

    /// <summary>
    /// Adds a child text object showing id, sized to the piece and centred on it.
    /// </summary>
    public void set_tag_to_piece(GameObject piece_to_add, int id)
    {
        GameObject id_tag = new GameObject();
        // Adding a Text component gives the new object a RectTransform, which the next line reads.
        id_tag.AddComponent<Text>();
        id_tag.GetComponent<RectTransform>().sizeDelta = new Vector2(piece_to_add.GetComponent<RectTransform>().rect.width, piece_to_add.GetComponent<RectTransform>().rect.height);
        id_tag.GetComponent<Text>().text = id.ToString();
        //Sample: Font:
        id_tag.GetComponent<Text>().font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        //Sample: Alignment:
        id_tag.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

        id_tag.transform.SetParent(piece_to_add.transform);
        // (w/2, -h/2) is the piece's centre, given its upper-left origin and y decreasing
        // downward.
        id_tag.transform.localPosition = new Vector2(piece_to_add.GetComponent<RectTransform>().rect.width/2, -piece_to_add.GetComponent<RectTransform>().rect.height/2);

    }
}
