/*
 * Binary tree node carrying a Rectangle, left and right child links, and an integration type that
 * set_integration_type limits to "H" or "V".
 */
using System;

public class Rectangle_Node
{
    public Rectangle_Node left;
    public Rectangle_Node right;
    public Rectangle rect;
    public string integration_type;

    public Rectangle_Node(Rectangle rect)
    {
        this.rect = rect;
    }

    public void set_right_child(Rectangle_Node node)
    {
        this.right = node;
    }

    public void get_right_child(Rectangle_Node node)
    {
        this.right = node;
    }

    public void set_left_child(Rectangle_Node node)
    {
        this.left = node;
    }

    public void get_left_child(Rectangle_Node node)
    {
        this.left = node;
    }

    public string get_integration_type()
    {
        return this.integration_type;
    }

    public void set_integration_type(string type)
    {
        // Any other string, including null, throws and leaves the previous type in place.
        if (type != "H" && type != "V")
        {
            throw new ArgumentException("The call of the method set_integration_type() does not admit a type that is not H or V: The parameter is set to: " + type);
        }
        this.integration_type = type;
    }

    public bool is_integrated(Rectangle_Node node)
    {
        return this.left != null;
    }

}
