using System;
using System.Drawing;
using System.Windows.Forms;

namespace TEST_KW_KIP6
{
    public partial class Form1
    {
        private static readonly string[] mode_items = { "Выключен", "Инвертор", "Байпас" };

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Text = "TEST_KW_KIP6";
            ClientSize = new Size(960, 740);

            tabControl1 = new TabControl();
            tabControl1.SetBounds(8, 8, 944, 440);
            Controls.Add(tabControl1);
            button2 = add_button(this, 0, "Соединить", button2_Click);
            button2.SetBounds(8, 456, 120, 25);
            button3 = add_button(this, 0, "Очистить", button3_Click);
            button3.SetBounds(136, 456, 120, 25);
            AutoMode_checkBox = put<CheckBox>(this, "Авто", 270, 0, 80);
            AutoMode_checkBox.Top = 458;
            AutoMode_checkBox.CheckedChanged += AutoMode_checkBox_CheckedChanged;
            listBox1 = new ListBox();
            listBox1.SetBounds(8, 488, 944, 244);
            listBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(listBox1);

            timer1 = new Timer(components);
            timer1.Interval = 100;
            timer1.Tick += timer1_Tick;
            Sec_0_5_timer = new Timer(components);
            Sec_0_5_timer.Interval = 500;
            Sec_0_5_timer.Tick += Sec_0_5_timer_Tick;
            Sec_5_timer = new Timer(components);
            Sec_5_timer.Interval = 5000;
            Sec_5_timer.Tick += Sec_5_timer_Tick;

            tabPage1 = add_page(tabControl1, "Вход");
            U_IN_textBox = add_field<TextBox>(tabPage1, 0, out label1, "Напряжение входа фазы A, В", "220.0");
            PHASE_IN_textBox = add_field<TextBox>(tabPage1, 1, out label2, "Сдвиг фазы A входа, град", "0");
            WORKING_MMODE_textBox = add_field<TextBox>(tabPage1, 2, out label3, "Режим работы модуля", "1");
            ON_OFF_BTN_STATE_textBox = add_field<TextBox>(tabPage1, 3, out label4, "Состояние кнопки вкл/выкл", "1");
            I_IN_textBox = add_field<TextBox>(tabPage1, 4, out label5, "Ток входа фазы A, А", "5.0");
            P_IN_textBox = add_field<TextBox>(tabPage1, 5, out label6, "Мощность входа, Вт", "1100");
            F_IN_textBox = add_field<TextBox>(tabPage1, 6, out label7, "Частота входа, Гц", "50.0");
            FF01_button = add_button(tabPage1, 0, "FF01 Напряжение входа", FF01_button_Click);
            FF02_button = add_button(tabPage1, 1, "FF02 Ток входа", FF02_button_Click);
            FF03_button = add_button(tabPage1, 2, "FF03 Частота входа", FF03_button_Click);

            tabPage2 = add_page(tabControl1, "Выход");
            U_OUT_textBox = add_field<TextBox>(tabPage2, 0, out label8, "Напряжение выхода фазы A, В", "220.0");
            P_OUT_textBox = add_field<TextBox>(tabPage2, 1, out label9, "Мощность выхода, Вт", "1000");
            I_OUT_textBox = add_field<TextBox>(tabPage2, 2, out label10, "Ток выхода фазы A, А", "4.5");
            F_OUT_textBox = add_field<TextBox>(tabPage2, 3, out label11, "Частота выхода, Гц", "50.0");
            SOURCE_OUT_textBox = add_field<TextBox>(tabPage2, 4, out label12, "Источник питания выхода", "1");
            P_OUT_PERCENT_textBox = add_field<TextBox>(tabPage2, 5, out label13, "Мощность выхода, %", "50");
            PHASE_OUT_textBox = add_field<TextBox>(tabPage2, 6, out label14, "Сдвиг фазы A выхода, град", "0");
            PHASE_I_OUT_textBox = add_field<TextBox>(tabPage2, 7, out label30, "Сдвиг фазы тока A, град", "0");
            FF11_button = add_button(tabPage2, 0, "FF11 Напряжение выхода", FF11_button_Click);
            button4 = add_button(tabPage2, 1, "FF12 Ток выхода", button4_Click);
            FF1E_button = add_button(tabPage2, 2, "FF1E Частота выхода", FF1E_button_Click);
            FF1F_button = add_button(tabPage2, 3, "FF1F Сдвиг фазы выхода", FF1F_button_Click);

            tabPage3 = add_page(tabControl1, "Байпас");
            U_BYPASS_textBox = add_field<TextBox>(tabPage3, 0, out label21, "Напряжение байпаса фазы A, В", "220.0");
            P_BYPASS_textBox = add_field<TextBox>(tabPage3, 1, out label20, "Мощность байпаса, Вт", "0");
            I_BYPASS_textBox = add_field<TextBox>(tabPage3, 2, out label19, "Ток байпаса фазы A, А", "0.0");
            F_BYPASS_textBox = add_field<TextBox>(tabPage3, 3, out label18, "Частота байпаса, Гц", "50.0");
            PHASE_BYPASS_textBox = add_field<TextBox>(tabPage3, 4, out label15, "Сдвиг фазы A байпаса, град", "0");
            FF21_button = add_button(tabPage3, 0, "FF21 Напряжение байпаса", FF21_button_Click);
            FF22_button = add_button(tabPage3, 1, "FF22 Ток байпаса", FF22_button_Click);
            FF2E_button = add_button(tabPage3, 2, "FF2E Частота байпаса", FF2E_button_Click);
            FF2F_button = add_button(tabPage3, 3, "FF2F Сдвиг фазы байпаса", FF2F_button_Click);

            tabPage4 = add_page(tabControl1, "Инвертор");
            I_INVERTER_textBox = add_field<TextBox>(tabPage4, 0, out label16, "Ток инвертора фазы A, А", "4.5");
            U_INVERTER_textBox = add_field<TextBox>(tabPage4, 1, out label29, "Напряжение инвертора фазы A, В", "220.0");
            U_POSITIVE_textBox = add_field<TextBox>(tabPage4, 2, out label31, "Напряжение положительной шины, В", "380.0");
            U_NEGATIVE_textBox = add_field<TextBox>(tabPage4, 3, out label32, "Напряжение отрицательной шины, В", "-380.0");
            FF31_button = add_button(tabPage4, 0, "FF31 Напряжение средней точки", FF31_button_Click);
            FF32_button = add_button(tabPage4, 1, "FF32 Ток инвертора", FF32_button_Click);
            FF38_button = add_button(tabPage4, 2, "FF38 Напряжение инвертора", FF38_button_Click);

            tabPage5 = add_page(tabControl1, "Батарея");
            BAT_PERCENT_textBox = add_field<TextBox>(tabPage5, 0, out label25, "Заряд батареи, %", "100");
            BAT_REMAINING_TIME_textBox = add_field<TextBox>(tabPage5, 1, out label23, "Оставшееся время работы, мин", "60");
            BAT_WORKING_TIME_textBox = add_field<TextBox>(tabPage5, 2, out label22, "Время работы от батареи, мин", "0");
            BAT_STATUS_textBox = add_field<TextBox>(tabPage5, 3, out label17, "Состояние батареи", "0");
            U_BATT_textBox = add_field<TextBox>(tabPage5, 4, out label28, "Напряжение батареи, В", "262.0");
            I_BATT_textBox = add_field<TextBox>(tabPage5, 5, out label27, "Ток батареи, А", "0.0");
            U_CHARGER_textBox = add_field<TextBox>(tabPage5, 6, out label26, "Напряжение зарядного устройства, В", "270.0");
            I_CHARGER_textBox = add_field<TextBox>(tabPage5, 7, out label24, "Ток зарядного устройства, А", "1.0");
            FF33_button = add_button(tabPage5, 0, "FF33 Напряжение батареи", FF33_button_Click);
            FF34_button = add_button(tabPage5, 1, "FF34 Состояние батареи", FF34_button_Click);

            tabPage6 = add_page(tabControl1, "Температуры");
            T_KKM_textBox = add_field<TextBox>(tabPage6, 0, out label33, "Температура радиатора ККМ, °C", "40");
            T_BOX_textBox = add_field<TextBox>(tabPage6, 1, out label34, "Температура воздуха в корпусе, °C", "30");
            T_BAT_textBox = add_field<TextBox>(tabPage6, 2, out label35, "Температура батареи, °C", "25");
            T_INVERTER_textBox = add_field<TextBox>(tabPage6, 3, out label36, "Температура инвертора, °C", "45");
            FUN1_SPEED_textBox = add_field<TextBox>(tabPage6, 4, out label37, "Скорость вентилятора 1, об/мин", "2000");
            FUN2_SPEED_textBox = add_field<TextBox>(tabPage6, 5, out label38, "Скорость вентилятора 2, об/мин", "2000");
            FF35_button = add_button(tabPage6, 0, "FF35 Температуры", FF35_button_Click);
            FF36_button = add_button(tabPage6, 1, "FF36 Вентиляторы", FF36_button_Click);

            tabPage7 = add_page(tabControl1, "Уставки");
            tabControl2 = new TabControl();
            tabControl2.Multiline = true;
            tabControl2.Dock = DockStyle.Fill;
            tabPage7.Controls.Add(tabControl2);
            Setpoint_01h_textBox = add_field<TextBox>(tabPage8 = add_page(tabControl2, "01h"), 0, out label40, "Выходное напряжение, В", "220");
            Setpoint_02h_textBox = add_field<TextBox>(tabPage9 = add_page(tabControl2, "02h"), 0, out label41, "Измеренное выходное напряжение, В", "220");
            Setpoint_03h_textBox = add_field<TextBox>(tabPage10 = add_page(tabControl2, "03h"), 0, out label42, "Калибровочный коэффициент выходного напряжения", "1.0");
            Setpoint_04h_textBox = add_field<TextBox>(tabPage11 = add_page(tabControl2, "04h"), 0, out label43, "Допустимое отклонение выходного напряжения, %", "5");
            Setpoint_05h_textBox = add_field<TextBox>(tabPage12 = add_page(tabControl2, "05h"), 0, out label44, "Выходной ток, А", "10");
            Setpoint_06h_textBox = add_field<TextBox>(tabPage13 = add_page(tabControl2, "06h"), 0, out label45, "Измеренный выходной ток фазы A, А", "10");
            tabPage14 = add_page(tabControl2, "07h");
            tabPage15 = add_page(tabControl2, "08h");
            Setpoint_09h_textBox = add_field<TextBox>(tabPage16 = add_page(tabControl2, "09h"), 0, out label46, "Калибровочный коэффициент выходного тока фазы A", "1.0");
            tabPage17 = add_page(tabControl2, "0Ah");
            tabPage18 = add_page(tabControl2, "0Bh");
            Setpoint_0Ch_textBox = add_field<TextBox>(tabPage19 = add_page(tabControl2, "0Ch"), 0, out label47, "Выходная частота, Гц", "50");
            Setpoint_0Dh_textBox = add_field<TextBox>(tabPage20 = add_page(tabControl2, "0Dh"), 0, out label48, "Допустимое отклонение выходной частоты, %", "1");
            Setpoint_0Eh_textBox = add_field<TextBox>(tabPage21 = add_page(tabControl2, "0Eh"), 0, out label49, "Максимальный коэффициент мощности выхода", "0.9");
            Setpoint_0Fh_textBox = add_field<TextBox>(tabPage22 = add_page(tabControl2, "0Fh"), 0, out label50, "Номинальная выходная мощность, ВА", "3000");
            Setpoint_10h_textBox = add_field<TextBox>(tabPage23 = add_page(tabControl2, "10h"), 0, out label51, "Время перегрузки свыше 100 %, с", "60");
            Setpoint_11h_textBox = add_field<TextBox>(tabPage24 = add_page(tabControl2, "11h"), 0, out label54, "Перегрузка 1-го уровня, %", "110");
            Setpoint_12h_textBox = add_field<TextBox>(tabPage25 = add_page(tabControl2, "12h"), 0, out label52, "Время перегрузки 1-го уровня, с", "30");
            Setpoint_13h_textBox = add_field<TextBox>(tabPage26 = add_page(tabControl2, "13h"), 0, out label55, "Перегрузка 2-го уровня, %", "150");
            Setpoint_14h_textBox = add_field<TextBox>(tabPage27 = add_page(tabControl2, "14h"), 0, out label53, "Время перегрузки 2-го уровня, с", "5");
            Setpoint_15h_textBox = add_field<TextBox>(tabPage28 = add_page(tabControl2, "15h"), 0, out label56, "Максимальный пиковый выходной ток, А", "40");
            Setpoint_16h_textBox = add_field<TextBox>(tabPage29 = add_page(tabControl2, "16h"), 0, out label57, "Ток КЗ для перехода на байпас, А", "60");
            Setpoint_17h_textBox = add_field<TextBox>(tabPage30 = add_page(tabControl2, "17h"), 0, out label58, "Максимальная температура радиатора ККМ, °C", "85");
            Setpoint_18h_textBox = add_field<TextBox>(tabPage31 = add_page(tabControl2, "18h"), 0, out label59, "Максимальная температура радиатора инвертора, °C", "85");
            Setpoint_19h_textBox = add_field<TextBox>(tabPage32 = add_page(tabControl2, "19h"), 0, out label60, "Максимальная температура батареи, °C", "45");
            Setpoint_1Ah_textBox = add_field<TextBox>(tabPage33 = add_page(tabControl2, "1Ah"), 0, out label61, "Максимальная температура воздуха, °C", "50");
            Setpoint_1Bh_textBox = add_field<TextBox>(tabPage34 = add_page(tabControl2, "1Bh"), 0, out label62, "Минимальное напряжение батареи, В", "210");
            Setpoint_1Ch_textBox = add_field<TextBox>(tabPage35 = add_page(tabControl2, "1Ch"), 0, out label63, "Максимальное напряжение батареи, В", "280");
            Setpoint_1Dh_textBox = add_field<TextBox>(tabPage36 = add_page(tabControl2, "1Dh"), 0, out label64, "Измеренное напряжение батареи, В", "240");
            Setpoint_1Eh_textBox = add_field<TextBox>(tabPage37 = add_page(tabControl2, "1Eh"), 0, out label65, "Температурный коэффициент батареи", "0.3");
            Setpoint_1Fh_textBox = add_field<TextBox>(tabPage38 = add_page(tabControl2, "1Fh"), 0, out label66, "Максимальный ток разряда батареи, А", "20");
            Setpoint_20h_textBox = add_field<TextBox>(tabPage39 = add_page(tabControl2, "20h"), 0, out label67, "Максимальный ток заряда батареи, А", "5");
            Setpoint_21h_textBox = add_field<TextBox>(tabPage41 = add_page(tabControl2, "21h"), 0, out label68, "Минимальный ток заряда батареи, А", "0.5");
            Setpoint_22h_textBox = add_field<TextBox>(tabPage42 = add_page(tabControl2, "22h"), 0, out label70, "Напряжение батареи в циклическом режиме, В", "270");
            Setpoint_23h_textBox = add_field<TextBox>(tabPage43 = add_page(tabControl2, "23h"), 0, out label71, "Напряжение батареи в буферном режиме, В", "262");
            Setpoint_24h_textBox = add_field<TextBox>(tabPage44 = add_page(tabControl2, "24h"), 0, out label69, "Измеренный ток заряда батареи, А", "2");
            Setpoint_25h_textBox = add_field<TextBox>(tabPage40 = add_page(tabControl2, "25h"), 0, out label73, "Дробный коэффициент тока заряда батареи", "0.1");
            Setpoint_26h_textBox = add_field<TextBox>(tabPage45 = add_page(tabControl2, "26h"), 0, out label72, "Измеренное напряжение на батарее, В", "262");
            Setpoint_27h_textBox = add_field<TextBox>(tabPage46 = add_page(tabControl2, "27h"), 0, out label74, "Дробный коэффициент напряжения батареи", "0.1");
            Setpoint_28h_textBox = add_field<TextBox>(tabPage47 = add_page(tabControl2, "28h"), 0, out label75, "Номинальная ёмкость батареи, А·ч", "9");
            Setpoint_29h_textBox = add_field<TextBox>(tabPage48 = add_page(tabControl2, "29h"), 0, out label76, "Верхний порог входного напряжения, В", "276");
            Setpoint_2Ah_textBox = add_field<TextBox>(tabPage49 = add_page(tabControl2, "2Ah"), 0, out label77, "Нижний порог входного напряжения, В", "160");
            Setpoint_2Bh_textBox = add_field<TextBox>(tabPage50 = add_page(tabControl2, "2Bh"), 0, out label79, "Несимметрия входного напряжения, %", "10");
            Setpoint_2Ch_textBox = add_field<TextBox>(tabPage51 = add_page(tabControl2, "2Ch"), 0, out label81, "Максимальный входной ток, А", "16");
            Setpoint_2Dh_textBox = add_field<TextBox>(tabPage52 = add_page(tabControl2, "2Dh"), 0, out label80, "Несимметрия входного тока, %", "10");
            Setpoint_2Eh_textBox = add_field<TextBox>(tabPage53 = add_page(tabControl2, "2Eh"), 0, out label82, "Максимальная входная частота, Гц", "55");
            Setpoint_2Fh_textBox = add_field<TextBox>(tabPage54 = add_page(tabControl2, "2Fh"), 0, out label83, "Минимальная входная частота, Гц", "45");
            Setpoint_30h_textBox = add_field<TextBox>(tabPage55 = add_page(tabControl2, "30h"), 0, out label78, "Напряжение средней точки, В", "380");
            Setpoint_31h_textBox = add_field<TextBox>(tabPage56 = add_page(tabControl2, "31h"), 0, out label84, "Максимальная скорость вентилятора 1, об/мин", "3000");
            Setpoint_32h_textBox = add_field<TextBox>(tabPage57 = add_page(tabControl2, "32h"), 0, out label85, "Максимальная скорость вентилятора 2, об/мин", "3000");
            tabPage58 = add_page(tabControl2, "33h");
            tabPage59 = add_page(tabControl2, "34h");
            tabPage60 = add_page(tabControl2, "35h");
            tabPage61 = add_page(tabControl2, "36h");
            tabPage62 = add_page(tabControl2, "37h");
            tabPage63 = add_page(tabControl2, "38h");
            Setpoint_39h_comboBox = fill(add_field<ComboBox>(tabPage64 = add_page(tabControl2, "39h"), 0, out label86, "Режим после включения", ""), 0, mode_items);
            Setpoint_3Ah_comboBox = fill(add_field<ComboBox>(tabPage65 = add_page(tabControl2, "3Ah"), 0, out label87, "Режим после аварии", ""), 0, mode_items);
            Setpoint_3Bh_comboBox = fill(add_field<ComboBox>(tabPage66 = add_page(tabControl2, "3Bh"), 0, out label88, "Синхронизация с входной сетью", ""), 0, "Выкл", "Вкл");
            Setpoint_3Ch_textBox = add_field<TextBox>(tabPage67 = add_page(tabControl2, "3Ch"), 0, out label89, "Остаток времени работы при разряде батареи, мин", "5");

            tabPage69 = add_page(tabControl1, "Аварии");
            Alarm_comboBox = fill(add_field<ComboBox>(tabPage69, 0, out label91, "Авария", ""), 0, "Нет аварии",
                "Напряжение сети вне допуска", "Частота сети вне допуска", "Перегрузка выхода", "Короткое замыкание на выходе",
                "Неисправность инвертора", "Перегрев ККМ", "Перегрев инвертора", "Разряд батареи", "Неисправность батареи",
                "Неисправность зарядного устройства", "Неисправность вентилятора", "Неисправность байпаса");
            FF00_button = add_button(tabPage69, 0, "FF00 Аварии", FF00_button_Click);

            tabPage70 = add_page(tabControl1, "Настройки КИП6");
            tabControl3 = new TabControl();
            tabControl3.Dock = DockStyle.Fill;
            tabPage70.Controls.Add(tabControl3);

            tabPage71 = add_page(tabControl3, "Сеть");
            IPadr_textBox = add_field<TextBox>(tabPage71, 0, out label92, "IP-адрес", "");
            NetMask_textBox = add_field<TextBox>(tabPage71, 1, out label93, "Маска подсети", "");
            Gate_textBox = add_field<TextBox>(tabPage71, 2, out label94, "Шлюз", "");
            IPtype_checkBox = put<CheckBox>(tabPage71, "Динамический IP (DHCP)", 10, 3, 300);
            WriteIP_button = add_button(tabPage71, 0, "Записать IP-адрес", WriteIP_button_Click);
            WriteMask_button = add_button(tabPage71, 1, "Записать маску", WriteMask_button_Click);
            WriteGate_button = add_button(tabPage71, 2, "Записать шлюз", WriteGate_button_Click);
            WriteIPtype_button = add_button(tabPage71, 3, "Записать тип IP", WriteIPtype_button_Click);
            Request_FF70_button = add_button(tabPage71, 4, "Запросить адрес и маску (FF70)", Request_FF70_button_Click);
            Request_FF71_button = add_button(tabPage71, 5, "Запросить шлюз и тип (FF71)", Request_FF71_button_Click);

            tabPage72 = add_page(tabControl3, "Modbus");
            MBadr_textBox = add_field<TextBox>(tabPage72, 0, out label95, "Адрес Modbus", "");
            MBbaud_comboBox = fill(add_field<ComboBox>(tabPage72, 1, out label96, "Скорость, бод", ""), -1,
                "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200");
            WriteMB_button = add_button(tabPage72, 0, "Записать", WriteMB_button_Click);
            Req_FF72_button = add_button(tabPage72, 1, "Запросить (FF72)", Req_FF72_button_Click);

            tabPage73 = add_page(tabControl3, "Сухие контакты");
            string[] in_items = { "Дистанционное включение", "Дистанционное выключение", "Аварийное отключение",
                                  "Переход на байпас", "Тест батареи", "Работа от генератора" };
            string[] out_items = { "Общая авария", "Работа от батареи", "Разряд батареи",
                                   "Работа от байпаса", "Перегрузка", "Нормальная работа" };
            label97 = put<Label>(tabPage73, "Функция входа", 345, 0, 160);
            label98 = put<Label>(tabPage73, "Функция выхода", 515, 0, 160);
            IN_1_comboBox = fill(add_field<ComboBox>(tabPage73, 1, out label99, "Контакт 1", ""), -1, in_items);
            IN_2_comboBox = fill(add_field<ComboBox>(tabPage73, 2, out label100, "Контакт 2", ""), -1, in_items);
            IN_3_comboBox = fill(add_field<ComboBox>(tabPage73, 3, out label101, "Контакт 3", ""), -1, in_items);
            IN_4_comboBox = fill(add_field<ComboBox>(tabPage73, 4, out label102, "Контакт 4", ""), -1, in_items);
            IN_5_comboBox = fill(add_field<ComboBox>(tabPage73, 5, out label103, "Контакт 5", ""), -1, in_items);
            OUT_1_comboBox = fill(put<ComboBox>(tabPage73, "", 515, 1, 160), -1, out_items);
            OUT_2_comboBox = fill(put<ComboBox>(tabPage73, "", 515, 2, 160), -1, out_items);
            OUT_3_comboBox = fill(put<ComboBox>(tabPage73, "", 515, 3, 160), -1, out_items);
            OUT_4_comboBox = fill(put<ComboBox>(tabPage73, "", 515, 4, 160), -1, out_items);
            OUT_5_comboBox = fill(put<ComboBox>(tabPage73, "", 515, 5, 160), -1, out_items);
            PERCENT_LOW_BAT_textBox = add_field<TextBox>(tabPage73, 6, out label104, "Порог разряда батареи, %", "");
            Write_Dry_button = add_button(tabPage73, 0, "Записать", Write_Dry_button_Click);
            Request_FF73_button = add_button(tabPage73, 1, "Запросить (FF73)", Request_FF73_button_Click);

            tabPage74 = add_page(tabControl3, "Часы");
            label106 = put<Label>(tabPage74, "Часы КИП6 устанавливаются по часам компьютера", 10, 0, 500);
            SetDateTime_button = add_button(tabPage74, 0, "Установить время", SetDateTime_button_Click);

            tabPage75 = add_page(tabControl1, "ID карта");
            IDcard_textBox = add_field<TextBox>(tabPage75, 0, out label105, "ID карты (35 символов)", "");
            IDcard_textBox.Width = 330;
            Write_IDcard_button = add_button(tabPage75, 1, "Записать карту", Write_IDcard_button_Click);
            Read_ID_card_button = add_button(tabPage75, 2, "Прочитать карту", Read_ID_card_button_Click);
        }

        // a control in a row of a page, 28 pixels a row
        private T put<T>(Control owner, string text, int x, int row, int width) where T : Control, new()
        {
            T control = new T();
            control.Text = text;
            control.SetBounds(x, 12 + 28 * row, width, 22);
            owner.Controls.Add(control);
            return control;
        }

        // a field with its caption on the left
        private T add_field<T>(Control page, int row, out Label label, string caption, string text) where T : Control, new()
        {
            label = put<Label>(page, caption, 10, row, 330);
            return put<T>(page, text, 345, row, 160);
        }

        // a button in the right-hand column
        private Button add_button(Control page, int row, string text, EventHandler click)
        {
            Button button = put<Button>(page, text, 700, row, 220);
            button.Height = 25;
            button.Click += click;
            return button;
        }

        private TabPage add_page(TabControl owner, string text)
        {
            TabPage page = new TabPage(text);
            owner.TabPages.Add(page);
            return page;
        }

        private ComboBox fill(ComboBox combo, int selected, params string[] items)
        {
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Items.AddRange(items);
            combo.SelectedIndex = selected;
            return combo;
        }
    }
}
