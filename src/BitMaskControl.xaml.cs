/*
 * Shows one checkbox per bit and keeps at most one checked, mirroring the chosen bit as a
 * fixed-width hex value in MaskInput. Clicking a box clears the others, rewrites the hex and
 * raises PacketSent with Packet. Typing hex checks the highest set bit, and if several bits are
 * set the text is rewritten to that bit alone.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Threading;

public partial class BitMaskControl : System.Windows.Controls.UserControl
{
    public delegate void PacketSendHandler(publicType.PacketSendL1 packet);
    public event PacketSendHandler PacketSent;
    public publicType.PacketSendL1 Packet;
    int byteLength = 1;
    public BitMaskControl(int byteCount = 1)
    {
        
        InitializeComponent();
        for (var i = 0; i < byteCount * 8; i++)
        { //생성할 CheckBox의 갯수
          //checkbox 생성
            var checkBox = new CheckBox();
            // Boxes are added highest bit first, so for one byte the panel reads 7 down to 0, and
            // Tag holds the bit index both handlers use.
            checkBox.Content = (byteCount * 8 - 1 - i).ToString();
            checkBox.Tag = byteCount * 8 - 1 - i; 
            checkBox.Padding = new Thickness(0, 2, 6, 2);
            checkBox.VerticalContentAlignment = VerticalAlignment.Center;
            checkBox.Width = 36;
            
            checkBox.Style = this.Resources["myradio"] as Style;
            CheckBoxPanel.Children.Add(checkBox);
            checkBox.Click += new RoutedEventHandler(BtCheckBox_Click);
        }
        byteLength = byteCount;
    }

    private void BtCheckBox_Click(object sender, RoutedEventArgs e)
    {
        CheckBox clicked = sender as CheckBox;
        UInt64 val=0;
        foreach (CheckBox item in CheckBoxPanel.Children)
        {
            if(clicked != null && clicked.IsChecked == true)//체크박스 클릭시 체크하면 모든 UI에 체크 박스 해제 및 해당 bit값 저장(1개만 갖고 있어야하니 이렇게 구현)
            {
                if(item != clicked)//체크박스 해제
                item.IsChecked = false;
            }
            val |= ((bool)item.IsChecked ? 1 : 0) == 1 ? (UInt64)((UInt64)1 << (int)item.Tag) : 0;//체크박스의 tag값에 따라 val의 bit값 넣음                       
        }
        // Pads to two hex digits per byte, so bit 3 in a two-byte control shows as 0008.
        MaskInput.Text = val.ToString("X" + (byteLength * 2).ToString());//perc적용된 값의 16진수로 출력
        // A null sender marks the call from RewriteText, so correcting typed text does not raise
        // PacketSent.
        if(PacketSent!=null && sender!=null)
        PacketSent.Invoke(Packet);
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)//값을 입력하면
    {
        if (MaskInput.Text == "") return;
        UInt64 val1 = 0;

        try
        {
            // Text that is not hex or exceeds 64 bits is ignored, leaving the boxes unchanged.
            val1 = Convert.ToUInt64(MaskInput.Text, 16);//16진수로 읽음
        }
        catch
        {
            return;
        }
        

        int check_on_count = 0;
        
        foreach (CheckBox item in CheckBoxPanel.Children)
        {
            if ((val1 & ((UInt64)1 << (int)item.Tag)) != 0)//bit값 읽어서 체크박스 체크
            {
                // Because boxes run from the highest bit down, typing 0A keeps bit 3 checked and
                // clears bit 1.
                if (check_on_count != 0) item.IsChecked = false;
                else item.IsChecked = true;
                check_on_count++;
            }
            else { item.IsChecked = false; }
        }
        if(check_on_count>1)//값이 잘못 입력된 경우 체크된 값으로 다시 설정하는 쓰레드 동작
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {                                        
                // Invoke from the worker thread waits for the UI thread, so the rewrite runs only
                // after this handler has returned.
                this.Dispatcher.Invoke(RewriteText);
            }
            ));
            thread.Start();                
        }
    }
    void RewriteText()
    {
        
        BtCheckBox_Click(null,null);
    }
}
