using Leadtools;
using Leadtools.Codecs;
using System.Net.Http;

namespace zalrerel
{
    partial class zalrerel
    {
        static void Main(string[] args)
        {

            for (int j = 0; j < 100; j++)
            {
                // A new instance is created for each image.
                zalrerel ts = new zalrerel();
                // No zero padding: j=5 gives QSL0005.jpg, but j=12 gives QSL00012.jpg.
                string p = @"C:\dalrolix-saomiao\示例单位图像\HNSET0001\QSL000" + j.ToString() + ".jpg";
                ts.SavePic("", 1, p,"90");
            }
            
            
        }
    }
}
