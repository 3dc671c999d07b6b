using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text;
using can_pipe;

using kw_protocol;

namespace TEST_KW_KIP6
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private void Write_IDcard_button_Click(object sender, System.EventArgs e)
		{
            // The card ID takes 35 characters; a shorter one is refused before anything is sent,
            // so the card is never left half written.
            if (IDcard_textBox.Text.Length < 35)
            {
                MessageBox.Show("Write ID card. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите попытку. ");
                return;
            }
			can_frame_id fr_id=new can_frame_id();
			fr_id.PGN=(UInt16)ENUM_PGN_CODES.PGN_KVARK_EF00_proprietary_B;
			fr_id.priority=(byte)ENUM_PRIORITY.REGULAR_MSG;
			fr_id.DA=(byte)ENUM_ADDR.ADDR_KVARK_240;
			fr_id.SA=(byte)ENUM_DEVICE_ADDRESS.BKIP6;

			// первый кадр для входа в режим сервиса 
			prop_psw psw=new prop_psw();

			can_frame fr=new can_frame();
			fr.id=fr_id.ID;
			fr.data=psw.data;
			can_pipe.send_frame(fr);
            String tmpView;
            tmpView=view_can_frame(fr, "Send");
            tmpView += psw.DataToString();
            listBox1.Items.Add(tmpView);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;

			// теперь записываем ID карты
			for (int ind=0; ind<5; ind++)
			{
                // Relies on the five card parts having consecutive enum values starting at
                // UserAKZL.
                prop_write_id_card id_card_prop = new prop_write_id_card((ENUM_ID_CARD_PART)((int)ENUM_ID_CARD_PART.UserAKZL + ind));

                // The length was checked above. Characters beyond 35 are never sent.
                String symbs = IDcard_textBox.Text.Substring(ind * 7, 7);
                // Encoding.ASCII turns non-ASCII characters into '?'.
                id_card_prop.payload = Encoding.ASCII.GetBytes(symbs);

				fr=new can_frame();
				fr.id=fr_id.ID;
				fr.data=id_card_prop.data;
				can_pipe.send_frame(fr);
                tmpView=view_can_frame(fr, "Send");
                tmpView += id_card_prop.DataToString();
                listBox1.Items.Add(tmpView);
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
            }
        }

    	#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
