#!/usr/bin/perl
# Stands in for the survey runtime that a published survey runs on its web server (the survey's CGI
# script). It reads the questionnaire the program writes (STUDY_qst.cgi in its admin folder, CQstWriter's
# format, with the list names in admin/STUDY_lists.txt), serves each page's questions as an HTML
# form (titled with the survey settings' browser title, its button their submit button text) whose fields carry the names the program's data generator answers (CDataGeneratorResponder),
# describes the page's data fields for it in a <script id="zv_fields"> block, and stores the answers in admin/STUDY.sqlite, table STUDY_data1 (one
# row a respondent), where CTestManager.GetTestData reads them. Needs DBI and DBD::SQLite.
# Form fields: zv_resp (respondent number) and zv_page (the page answered) are hidden; no zv_resp
# starts a new respondent. zv_test carries the test-mode settings (CRunSurveyOptions.ToPerlTestModeSettings):
# of those, the skip-to question, show question names, the internal respondent number (the new respondent's
# number where set) and remove terminate are used, and a respondent's sys_DataSource is 4 (local test) with them, 1 (web) without; the stand-in has
# no skip logic or randomization to remove. Handles start, select, numeric, open-end, text and
# terminate questions; a numeric question's range is Perl in tags ([%18;%], [%(VALUE("Color")*20);%]),
# evaluated for the respondent, and an answer outside it shows the page again with the error message.
# Exercise tasks are select questions of what the task shows, answered under the fields the program
# reads: CBC tasks of the concepts of the design file (admin/STUDY_CBC<exercise>_<design>.cgi, random
# tasks) or of the questionnaire's fixed designs, MaxDiff sets of the items of the design file
# (STUDY_MXD<exercise>_<design>.cgi), CVA tasks of the concepts of theirs (STUDY_CVA...) on the rating
# scale, a version drawn for each respondent; ACBC's BYO, screeners of concepts near the BYO concept,
# must-haves and unacceptables of its levels and a tournament of the concepts marked possible, with a
# summed price attribute each concept's summed price (level prices, varied and rounded as set); ACA's
# level ratings, importances of the levels rated lowest and highest, pairs and calibration concepts.
use strict;
use warnings;
use DBI;
use File::Basename qw(dirname);
use File::Glob qw(:bsd_glob);
use POSIX qw(ceil floor);
use List::Util qw(min shuffle sum0);

# Keys of the questionnaire writer's key table (InitHash) that this script reads; the header's
# seventh field is 0 when the file was written with the plain key names.
my %CODE = (name => '_bgt', type => '_bgu', offset => '_w', questions => '_g', required => '_bdq',
    min => '_bgp', max => '_aop', na => '_aod', decimal => '_aoe', header1 => '_bfd', header2 => '_bfi',
    body => '_aym', footer => '_bfs', text => '_bft', list_name => '_bcs', items => '_fy', value => '_bcm',
    parent => '_gt', attributes => '_asc', levels => '_bca', fixed_designs => '_ti', exercise_id => '_ww',
    design_id => '_wx', best_only => '_xo', attribute_settings => '_apa', level_list => '_apo',
    concepts_per_screener => '_apy', concepts_per_choice_task => '_aqb', messages => '_es', num_range => '_ex', num_screeners => '_apx',
    max_choice_task_concepts => '_aqe', best_header => '_xz', worst_header => '_ye', accept_text => '_avh',
    reject_text => '_avi', attribute_list => '_aoz', none_above => '_axu', label_separator => '_aya',
    single_concept => '_uu', anchor_header => '_vq', anchors => '_vr', atts_first_stage => '_ks', max_atts => '_ml',
    price => '_aqk', price_attribute => '_aql', prices => '_aps', base_price => '_aqo', price_variation_above => '_aqs',
    price_variation_below => '_aqt', round_to => '_aqu', add_after_round => '_aqv', currency_symbol => '_aqm',
    currency_position => '_aqn', thousand_separator => '_aqp', decimal_separator => '_aqq', number_decimals => '_aqr',
    title => '_ck', next_text => '_y');
my %TYPE = (1 => 'start', 2 => 'select', 3 => 'numeric', 4 => 'openend', 5 => 'text', 6 => 'terminate',
    14 => 'acarat', 15 => 'acaimp', 16 => 'acapar', 17 => 'acacal',
    19 => 'cbc', 20 => 'cbc', 21 => 'cva', 22 => 'maxdiff', 23 => 'acbcbyo', 24 => 'acbcscreener', 25 => 'acbcunacceptables', 26 => 'acbcmusthave', 27 => 'acbcchoicetask');

# The admin folder is the one STUDY_path.cgi beside the script names from it (an upload's, as ../admin/),
# else admin/ beside the script (the local test copy).
my $dir = dirname($ENV{SCRIPT_FILENAME} || $0);
my ($path) = map { open my $fh, '<', $_ or die "$_: $!\n"; scalar(<$fh>) // '' } glob("$dir/*_path.cgi");
my $admin = "$dir/" . (defined $path ? $path =~ s{/?\s*$}{}r : 'admin');
my ($qst) = glob("$admin/*_qst.cgi");
die "No questionnaire (*_qst.cgi) in $admin\n" unless $qst;

my (%K, %ACBC, %ACA, %ROW, $FORMAT, $ERRORS, $ALL, $LISTS, @ERR);
my ($study, $pages) = read_questionnaire($qst);
my %in = read_form();
my $dbh = open_data("$admin/$study.sqlite", "${study}_data1", $pages);

my @test = split /,/, $in{zv_test} // '', -1;
my ($resp, $page) = ($in{zv_resp}, $in{zv_page} || 0);
my @errors;
if (!$resp) {
    $dbh->do("INSERT INTO `${study}_data1` (sys_RespNum, sys_StartTime, sys_RespStatus, sys_DataSource) VALUES (?, ?, 2, ?)", undef, $test[5] || undef, time, defined $in{zv_test} ? 4 : 1);
    $resp = $dbh->last_insert_id(undef, undef, "${study}_data1", 'sys_RespNum');
    ($page) = grep { grep { $_->{name} eq $test[0] } @{ $pages->[$_] } } 0 .. $#$pages if length($test[0] // '');
    $page //= 0;
}
elsif ($page >= 1 && $page <= @$pages) {
    %ROW = %{ $dbh->selectrow_hashref("SELECT * FROM `${study}_data1` WHERE sys_RespNum=?", undef, $resp) || {} };
    @errors = check_answers($pages->[$page - 1]);
    @errors ? $page-- : store_answers($pages->[$page - 1], $resp);
}
%ROW = %{ $dbh->selectrow_hashref("SELECT * FROM `${study}_data1` WHERE sys_RespNum=?", undef, $resp) || {} };
$page++;
my $last = $page > @$pages || (!$test[8] && grep { $_->{kind} eq 'terminate' } @{ $pages->[$page - 1] || [] });
if ($last) {
    $dbh->do("UPDATE `${study}_data1` SET sys_EndTime=?, sys_RespStatus=5 WHERE sys_RespNum=?", undef, time, $resp);
}
print_page($page > @$pages ? [] : $pages->[$page - 1], $resp, $page, $last);
$dbh->disconnect;
exit 0;

# Returns the study name and the pages, each a list of questions {name, kind, detail, vars}.
sub read_questionnaire {
    my ($file) = @_;
    open my $fh, '<:raw', $file or die "$file: $!\n";
    my $all = $ALL = do { local $/; <$fh> };
    close $fh;
    my ($header, $offsets) = split /\n/, $all, 3;
    my @head = split /,/, $header;
    %K = $head[6] ? %CODE : map { $_ => $_ } keys %CODE;
    my @off = map { $_ + 0 } split /,/, $offsets;
    my $lists = $off[0] ? section($all, $off[0]) : {};
    $lists = $LISTS = list_names($lists, dirname($file) . "/$head[0]_lists.txt") if ref $lists eq 'ARRAY';
    my $format = after(length($header) + length($offsets) + 2);
    $FORMAT = section($all, $format);
    my $messages = section($all, after($format));
    $ERRORS = $messages->{ $K{messages} } || {};
    for ([ 4, \%ACBC ], [ 1, \%ACA ]) {
        my ($o, $ex) = @$_;
        my $lookup = $off[$o] ? section($all, $off[$o]) : {};
        %$ex = map { $_ => section($all, $lookup->{$_}) } keys %$lookup;
    }
    my @pages;
    for my $pg (@{ section($all, length($header) + length($offsets) + 2) }) {
        my @quests;
        for my $q (@{ $pg->{ $K{questions} } }) {
            my $kind = $TYPE{ $q->{ $K{type} } } || 'other';
            my $detail = $q->{ $K{offset} } ? section($all, $q->{ $K{offset} }) : {};
            push @quests, question($q->{ $K{name} }, $kind, $detail, $lists);
        }
        push @pages, \@quests;
    }
    return ($head[0], \@pages);
}

# The offset of the section that follows the one at $pos: after its delimiter line.
sub after {
    my ($pos) = @_;
    return index($ALL, "\n", index($ALL, "\n<\0", $pos) + 2) + 1;
}

# One section: the Perl data the writer put at byte offset $pos, up to its delimiter line.
sub section {
    my ($all, $pos) = @_;
    my $end = index($all, "\n<\0", $pos);
    my $text = substr($all, $pos, $end - $pos);
    no strict;
    my $value = eval $text;
    die "Questionnaire section at $pos: $@\n" if $@;
    return $value;
}

# A question with its data variables: [column, kind of answer, column type], and the fields the survey
# sets itself for it (sys).
sub question {
    my ($name, $kind, $d, $lists) = @_;
    my $q = { name => $name, kind => $kind, detail => $d, vars => [] };
    if ($kind eq 'select') {
        $q->{subtype} = $d->{ $K{type} };
        $q->{options} = list_items($lists, $d->{ $K{list_name} });
        $q->{vars} = $q->{subtype} eq 'check'
            ? [ map { [ "${name}_$_->[0]", 'check', 'INTEGER' ] } @{ $q->{options} } ]
            : [ [ $name, 'one', 'INTEGER' ] ];
    }
    elsif ($kind eq 'numeric' || $kind eq 'openend') {
        $q->{vars} = [ [ $name, 'one', $kind eq 'numeric' ? 'REAL' : 'TEXT' ] ];
    }
    elsif ($kind eq 'cbc') {
        my ($ex, $random) = $name =~ /^(.*)_(Random)?(?:Fixed)?\d+$/;
        $q->{vars} = [ [ $name, 'one', 'INTEGER' ] ];
        $q->{sys} = [ [ "sys_CBCVersion_$ex", 'sys', 'INTEGER' ], [ "sys_CBCDesignID_$ex", 'sys' ] ] if $random;
    }
    elsif ($kind eq 'cva') {
        my ($ex) = $name =~ /^(.*)_\d+$/;
        $q->{vars} = [ [ $name, 'one', 'INTEGER' ] ];
        $q->{sys} = [ [ "sys_CVAVersion_$ex", 'sys', 'INTEGER' ], [ "sys_CVADesignID_$ex", 'sys' ] ];
    }
    elsif ($kind eq 'maxdiff') {
        my ($ex) = $name =~ /^(.*)_\d+$/;
        $q->{vars} = [ map { [ "${name}_$_", 'one', 'INTEGER' ] } $d->{ $K{best_only} } ? 'b' : qw(b w) ];
        $q->{sys} = [ [ "sys_MXDVersion_$ex", 'sys', 'INTEGER' ], [ "sys_MXDDesignID_$ex", 'sys' ] ];
    }
    elsif ($kind =~ /^aca/) {
        my ($ex, $task) = $name =~ /^(.*)_(?:Rating|Importance|Pair|Calibration)(\d+)$/;
        @$q{qw(ex task aca)} = ($ex, $task, $ACA{$ex});
        $q->{vars} = $kind eq 'acarat' ? [ map { [ "${name}_$_", 'one', 'INTEGER' ] } 1 .. @{ aca_atts($q)->[ $task - 1 ]{ $K{levels} } || [] } ]
            : [ [ $name, 'one', 'TEXT', sub { join ',', $_[0], aca_design($q) } ] ];
    }
    elsif ($kind =~ /^acbc/) {
        my ($ex, $task) = $name =~ /^(.*)_(?:BYO|Screener|ChoiceTask|MustHave|Unacceptable)(\d*)$/;
        my $x = $q->{acbc} = $ACBC{$ex};
        $q->{vars} = $kind eq 'acbcbyo' ? [ map { [ "${name}_$_", 'one', 'INTEGER' ] } acbc_atts($x) ]
            : $kind eq 'acbcscreener' ? [ map { [ "${name}_$_", 'one', 'TINYINT' ] } 1 .. $x->{ $K{concepts_per_screener} } ]
            : [ [ $name, 'one', 'INTEGER' ] ];
        my ($p) = acbc_pricing($x);
        $q->{sys} = $kind eq 'acbcbyo' ? [ (map { [ "sys_ACBC_${ex}_$_", 'sys' ] } qw(atts byo design1 levelCnt1), $p ? ('pricelevels1', map { "BYO_${_}_prices" } acbc_atts($x)) : ()),
                $p ? [ "${ex}_BYO_$p", 'sys', 'REAL' ] : () ]
            : [ [ "${name}_shown", 'sys' ] ];
        @$q{qw(ex task)} = ($ex, $task);
    }
    return $q;
}

# The list section holds the lists in the study's order, without names; the program writes their
# names, one a line in that order, beside the questionnaire (STUDY_lists.txt). Returns them by name.
sub list_names {
    my ($lists, $file) = @_;
    open my $fh, '<:encoding(UTF-8)', $file or return {};
    chomp(my @names = <$fh>);
    close $fh;
    s/\r$// for @names;
    return { map { $names[$_] => $lists->[$_] } grep { defined $names[$_] } 0 .. $#$lists };
}

# [value, text] of a list's items; the lists are keyed by name.
sub list_items {
    my ($lists, $name) = @_;
    my $list = $lists->{ $name // '' };
    return [] unless $list;
    $list = $lists->{ $list->{ $K{parent} } } if !$list->{ $K{items} } && $list->{ $K{parent} };
    my $i = 0;
    return [ map { [ $_->{ $K{value} } // ++$i, $_->{ $K{text} } // '' ] } @{ $list->{ $K{items} } || [] } ];
}

sub read_form {
    my $data = $ENV{QUERY_STRING} || '';
    $data =~ s/^\?//;
    if (($ENV{REQUEST_METHOD} || '') eq 'POST' && $ENV{CONTENT_LENGTH}) {
        read(STDIN, my $body, $ENV{CONTENT_LENGTH});
        $data .= '&' . $body;
    }
    my %form;
    for (split /[&;]/, $data) {
        my ($k, $v) = map { my $s = $_ // ''; $s =~ tr/+/ /; $s =~ s/%([0-9A-Fa-f]{2})/chr hex $1/ge; $s } split /=/, $_, 2;
        $form{$k} = $v if length $k;
    }
    return %form;
}

# Opens the data file, creating the table, or adding the columns the questionnaire has gained. Respondents
# answering at the same time do this one after another (an immediate transaction holds the write lock).
sub open_data {
    my ($file, $table, $pages) = @_;
    my $dbh = DBI->connect("dbi:SQLite:dbname=$file", '', '', { RaiseError => 1, AutoCommit => 1, sqlite_use_immediate_transaction => 1 });
    $dbh->begin_work;
    $dbh->do("CREATE TABLE IF NOT EXISTS `$table` (`sys_RespNum` INTEGER PRIMARY KEY AUTOINCREMENT, "
        . "`sys_StartTime` INTEGER, `sys_EndTime` INTEGER, `sys_RespStatus` INTEGER, `sys_DataSource` INTEGER)");
    # The respondents' constructed lists (none in the stand-in), which CAPI accumulation reads.
    $dbh->do("CREATE TABLE IF NOT EXISTS `${study}_clists` (`sys_RespNum` INTEGER, `list_name` TEXT, `value` TEXT)");
    # The design warnings of ACBC exercises (none in the stand-in), which ACBC Test Design reads.
    $dbh->do("CREATE TABLE IF NOT EXISTS `${study}_design_log` (`sys_RespNum` INTEGER, `exercise` TEXT, `question` TEXT, `task` INTEGER, `type` TEXT, `attribute` TEXT, `level` TEXT, `message` TEXT)");
    my %have = map { $_->[1] => 1 } @{ $dbh->selectall_arrayref("PRAGMA table_info(`$table`)") };
    for my $var (map { @{ $_->{vars} }, @{ $_->{sys} || [] } } map { @$_ } @$pages) {
        $dbh->do("ALTER TABLE `$table` ADD COLUMN `$var->[0]` " . ($var->[2] || 'TEXT')) unless $have{ $var->[0] }++;
    }
    $dbh->commit;
    return $dbh;
}

# Stores the page's posted answers; a check box not posted is stored as 0.
sub store_answers {
    my ($quests, $resp) = @_;
    my (@cols, @vals);
    for my $var (map { @{ $_->{vars} } } @$quests) {
        my ($col, $how) = @$var;
        next unless exists $in{$col} || $how eq 'check';
        push @cols, "`$col`=?";
        push @vals, $how eq 'check' ? ($in{$col} ? 1 : 0) : $var->[3] ? $var->[3]->($in{$col}) : $in{$col};
    }
    $dbh->do("UPDATE `${study}_data1` SET " . join(',', @cols) . " WHERE sys_RespNum=?", undef, @vals, $resp) if @cols;
}

# The page's answers that break their question's rules: a numeric answer outside its range, with the
# questionnaire's error message.
sub check_answers {
    my ($quests) = @_;
    my @errors;
    for my $q (grep { $_->{kind} eq 'numeric' && length($in{ $_->{name} } // '') } @$quests) {
        my ($v, $d) = ($in{ $q->{name} }, $q->{detail});
        next if defined $d->{ $K{na} } && $v eq tags($d->{ $K{na} });
        @ERR = (number($d, 'min', 0), number($d, 'max', 100));
        push @errors, tags($ERRORS->{ $K{num_range} }) unless $v =~ /^\s*-?\d*\.?\d+\s*$/ && $v >= $ERR[0] && $v <= $ERR[1];
    }
    return @errors;
}

# A text with the runtime's tags evaluated: each [%...%] is Perl, run for the respondent (VALUE("Q") is
# an answer stored, or posted with the page); the text stands as it is around them.
sub tags {
    my ($text) = @_;
    no warnings;
    $text =~ s/\[%(.*?)%\]/my $v = eval $1; defined $v ? $v : ''/gse if defined $text;
    return $text;
}

sub VALUE { return $ROW{ $_[0] } // $in{ $_[0] } }
sub ERRMIN { return $ERR[0] }
sub ERRMAX { return $ERR[1] }
sub ERRTEXT { return '' }

# A setting of the question: its tags evaluated, a number, or $default.
sub number {
    my ($d, $key, $default) = @_;
    my $v = tags($d->{ $K{$key} });
    return defined $v && $v =~ /^\s*-?\d*\.?\d+\s*$/ ? $v + 0 : $default;
}

# Stores fields the survey sets itself for the respondent (versions, designs, what a task showed).
sub set_sys {
    my %v = @_;
    $dbh->do("UPDATE `${study}_data1` SET " . join(',', map { "`$_`=?" } keys %v) . " WHERE sys_RespNum=?", undef, values %v, $resp);
    @ROW{ keys %v } = values %v;
}

# An exercise's design file beside the questionnaire: after its version, exercise, design and origin
# (ints) and designer version (a byte), $counts shorts (versions, tasks ...) and their product of
# cells ($cell: 'C' levels, 's<' items). Returns the designer version, the counts and the cells.
sub design_file {
    my ($suffix, $counts, $cell) = @_;
    open my $fh, '<:raw', "$admin/$study$suffix" or return;
    my $data = do { local $/; <$fh> };
    my (@head) = unpack "l<4 C s<$counts", $data;
    my $n = 1;
    $n *= $_ for @head[5 .. $#head];
    return ($head[4], [ @head[5 .. $#head] ], [ unpack 'x' . (17 + 2 * $counts) . " $cell$n", $data ]);
}

# The respondent's version of an exercise's design, drawn at its first task.
sub version {
    my ($type, $ex, $d, $designer, $versions) = @_;
    set_sys("sys_${type}Version_$ex" => 1 + int rand $versions, "sys_${type}DesignID_$ex" => "$type$d->{ $K{exercise_id} }_$d->{ $K{design_id} }_$designer")
        unless $ROW{"sys_${type}Version_$ex"};
    return $ROW{"sys_${type}Version_$ex"};
}

# The ACA exercise's attributes, {name, levels}.
sub aca_atts { return $_[0]{aca}{ $K{attributes} } || []; }

# What an ACA question shows, as its answer stores it after the rating: an importance question the
# attribute's levels rated lowest and highest; a pair the levels of the left concept (negative) and the
# right one, on the pair template's first-stage number of attributes; a calibration concept's levels on
# its template's number of attributes. Levels are numbered across all attributes from 1; pairs and
# concepts are drawn, the same each time for the respondent's question.
sub aca_design {
    my ($q) = @_;
    my @atts = @{ aca_atts($q) };
    if ($q->{kind} eq 'acaimp') {
        my @r = map { $ROW{"$q->{ex}_Rating$q->{task}_$_"} || 0 } 1 .. @{ $atts[ $q->{task} - 1 ]{ $K{levels} } };
        my @order = sort { $r[$a] <=> $r[$b] } 0 .. $#r;
        return ($order[0] + 1, $order[-1] + 1);
    }
    my @first = (0);
    push @first, $first[-1] + @{ $_->{ $K{levels} } } for @atts;
    srand($resp * 1000 + $q->{task});
    my @shown = (shuffle(0 .. $#atts))[ 0 .. min(($q->{kind} eq 'acapar' ? $q->{detail}{ $K{atts_first_stage} } : $q->{detail}{ $K{max_atts} }) || 2, scalar @atts) - 1 ];
    my @design = map { my $a = $_; my $n = @{ $atts[$a]{ $K{levels} } }; my $l = int rand $n;
        $q->{kind} eq 'acapar' ? (-($first[$a] + $l + 1), $first[$a] + ($l + 1 + int rand($n - 1)) % $n + 1) : $first[$a] + $l + 1 } sort { $a <=> $b } @shown;
    srand();
    return $q->{kind} eq 'acapar' ? ((grep { $_ < 0 } @design), grep { $_ > 0 } @design) : @design;
}

# The ACBC exercise's attributes: the numbers of its attribute list.
sub acbc_atts { return sort { $a <=> $b } keys %{ $_[0]{ $K{attribute_settings} } }; }

# An ACBC attribute's text and its levels' texts.
sub acbc_att { my ($x, $a) = @_; return (list_items($LISTS, $x->{ $K{attribute_list} })->[ $a - 1 ][1], map { $_->[1] } @{ list_items($LISTS, $x->{ $K{attribute_settings} }{$a}{ $K{level_list} }) }); }

# The ACBC exercise's summed price attribute and its price settings (numbers); none without one.
sub acbc_pricing {
    my $p = $_[0]{ $K{price} } or return;
    return ($p->{ $K{price_attribute} }, map { $_ => tags($p->{ $K{$_} }) || 0 } qw(base_price price_variation_below price_variation_above round_to add_after_round));
}

# The price of level $l of ACBC attribute $a; 0 where none is set.
sub acbc_level_price { my ($x, $a, $l) = @_; return tags($x->{ $K{attribute_settings} }{$a}{ $K{prices} }[ $l - 1 ]) || 0; }

# A concept's summed price: the base price and the prices of its levels @$levels of attributes @$atts;
# for a designed concept varied by a percentage drawn in band $band of the four equal bands from the %
# below to the % above, rounded to the nearest round-to amount and the add-after-round amount added.
sub acbc_price {
    my ($x, $atts, $levels, $band, %P) = @_;
    my $sum = $P{base_price} + sum0(map { acbc_level_price($x, $atts->[$_], $levels->[$_]) } 0 .. $#$atts);
    return $sum unless $band;
    $sum *= 1 + (($band - 1 + rand) * ($P{price_variation_below} + $P{price_variation_above}) / 4 - $P{price_variation_below}) / 100;
    return 0 + sprintf('%.10g', ($P{round_to} > 0 ? $P{round_to} * floor($sum / $P{round_to} + 0.5) : $sum) + $P{add_after_round});
}

# A price as the price settings show it: its decimals, thousands separator and currency symbol.
sub price_text {
    my ($x, $v) = @_;
    my $p = $x->{ $K{price} };
    my ($int, $dec) = split /\./, sprintf('%.' . (tags($p->{ $K{number_decimals} }) || 0) . 'f', abs $v);
    1 while length($p->{ $K{thousand_separator} } // '') && $int =~ s/^(\d+)(\d{3})/$1$p->{ $K{thousand_separator} }$2/;
    $int = ($v < 0 ? '-' : '') . $int . (defined $dec ? ($p->{ $K{decimal_separator} } // '.') . $dec : '');
    return ($p->{ $K{currency_position} } // '') eq 'right' ? $int . ($p->{ $K{currency_symbol} } // '') : ($p->{ $K{currency_symbol} } // '') . $int;
}

# The ACBC exercise's concepts for the respondent, [design number, value of each attribute: a level, the
# summed price for the price attribute], made once the BYO question is answered: the BYO concept with one
# or two attributes at other levels, drawn, for every screener concept. With a summed price, the BYO
# concept's price, the level prices and each concept's band of variation are stored beside them.
sub acbc_concepts {
    my ($q) = @_;
    my ($ex, $x) = @$q{qw(ex acbc)};
    my @atts = acbc_atts($x);
    unless ($ROW{"sys_ACBC_${ex}_design1"}) {
        my @byo = map { $ROW{"${ex}_BYO_$_"} || 1 } @atts;
        my @levels = map { my (undef, @l) = acbc_att($x, $_); scalar @l } @atts;
        my ($p, %P) = acbc_pricing($x);
        my @all = sort { $a <=> $b } @atts, $p // ();
        my (@concepts, @bands, %c, %cnt, %sys);
        @cnt{@atts} = map { [ (0) x $_ ] } @levels;
        $cnt{$p} = [ (0) x ($P{price_variation_below} || $P{price_variation_above} ? 4 : 1) ] if $p;
        for my $n (1 .. ($x->{ $K{num_screeners} } * $x->{ $K{concepts_per_screener} } || $x->{ $K{max_choice_task_concepts} })) {
            my @c = @byo;
            $c[$_] = 1 + int rand $levels[$_] for map { int rand @atts } 0 .. int rand 2;
            $cnt{ $atts[$_] }[ $c[$_] - 1 ]++ for 0 .. $#c;
            @c{@atts} = @c;
            if ($p) {
                push @bands, 1 + int rand @{ $cnt{$p} };
                $cnt{$p}[ $bands[-1] - 1 ]++;
                $c{$p} = acbc_price($x, \@atts, \@c, $bands[-1], %P);
            }
            push @concepts, '[' . join(',', $n, @c{@all}) . ']';
        }
        @c{@atts} = @byo;
        if ($p) {
            $c{$p} = acbc_price($x, \@atts, \@byo, 0, %P);
            %sys = ("${ex}_BYO_$p" => $c{$p}, "sys_ACBC_${ex}_pricelevels1" => '[' . join(',', @bands) . ']',
                map { my $i = $_; ("sys_ACBC_${ex}_BYO_$atts[$i]_prices" => '[' . join(',', map { acbc_level_price($x, $atts[$i], $_) } 1 .. $levels[$i]) . ']') } 0 .. $#atts);
        }
        set_sys(%sys, "sys_ACBC_${ex}_atts" => join(',', @all), "sys_ACBC_${ex}_byo" => join(',', @c{@all}), "sys_ACBC_${ex}_design1" => '[' . join(',', @concepts) . ']',
            "sys_ACBC_${ex}_levelCnt1" => '[' . join(',', map { '[' . join(',', @{ $cnt{$_} }) . ']' } @all) . ']');
    }
    return map { [ split /,/ ] } $ROW{"sys_ACBC_${ex}_design1"} =~ /\[([-\d,.]+)\]/g;
}

# The concepts an ACBC choice task shows: the first task those marked a possibility in the screeners
# (all, when fewer than two are), each later one the winner of the one before and the next ones.
sub acbc_tournament {
    my ($q, $concepts) = @_;
    my ($ex, $x, $t) = @$q{qw(ex acbc task)};
    my ($per, $cps) = ($x->{ $K{concepts_per_choice_task} }, $x->{ $K{concepts_per_screener} } || 1);
    my @pool = grep { ($ROW{ "${ex}_Screener" . (int(($_ - 1) / $cps) + 1) . '_' . (($_ - 1) % $cps + 1) } // '') eq '1' } 1 .. @$concepts;
    @pool = 1 .. @$concepts if @pool < 2;
    splice @pool, $x->{ $K{max_choice_task_concepts} } if @pool > ($x->{ $K{max_choice_task_concepts} } || @pool);
    return @pool[0 .. ($per > @pool ? @pool : $per) - 1] if $t == 1;
    my @before = split /,/, $ROW{ "${ex}_ChoiceTask" . ($t - 1) . '_shown' } // '';
    my $next = $per + ($per - 1) * ($t - 2);
    return () if !@before || $next >= @pool;
    return ($before[ ($ROW{ "${ex}_ChoiceTask" . ($t - 1) } || 1) - 1 ], grep { defined } @pool[$next .. $next + $per - 2]);
}

# A concept's text: the level texts of its attributes, one a line.
sub concept { return join '<br>', grep { length } @_; }

# Radio buttons named $n, one for each [value, label].
sub radios {
    my ($n, @opt) = @_;
    return join('', map { qq{<label><input type="radio" name="$n" value="} . esc($_->[0]) . qq{"> $_->[1]</label><br>\n} } @opt);
}

sub esc {
    my ($s) = @_;
    $s = '' unless defined $s;
    $s =~ s/&/&amp;/g; $s =~ s/</&lt;/g; $s =~ s/>/&gt;/g; $s =~ s/"/&quot;/g;
    return $s;
}

sub text_of { my ($line) = @_; return ref $line ? ($line->{ $K{text} } // '') : ''; }

sub print_page {
    my ($quests, $resp, $page, $last) = @_;
    my ($html, $xml) = ('', '');
    for my $q (@$quests) {
        my ($h, $x) = render($q);
        $html .= qq{<div class="question" id="q_$q->{name}">\n} . ($test[3] ? '<div class="qname">' . esc($q->{name}) . "</div>\n" : '')
            . join('', map { my $t = text_of($q->{detail}{ $K{$_} }); $t ne '' ? qq{<div class="$_">$t</div>\n} : '' } qw(header1 header2 body))
            . $h . (text_of($q->{detail}{ $K{footer} }) ne '' ? qq{<div class="footer">} . text_of($q->{detail}{ $K{footer} }) . "</div>\n" : '')
            . "</div>\n";
        $xml .= $x =~ /^<field>/ ? $x : "<field><name>" . esc($q->{name}) . "</name>$x</field>";
    }
    my $script = esc($ENV{SCRIPT_NAME} || 'survey.pl');
    print "Content-Type: text/html; charset=utf-8\r\n\r\n";
    print "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" . esc($FORMAT->{ $K{title} } // $study) . "</title></head><body>\n";
    if ($last && !@$quests) {
        print qq{<div id="zv_finished">Thank you. Your answers have been recorded.</div>\n};
    }
    elsif ($last) {
        print $html, qq{<div id="zv_finished"></div>\n};
    }
    else {
        print qq{<form method="post" action="$script">\n<input type="hidden" name="zv_resp" value="$resp">\n},
            qq{<input type="hidden" name="zv_page" value="$page">\n<input type="hidden" name="zv_test" value="} . esc($in{zv_test} // '') . qq{">\n},
            map({ qq{<div class="error">$_</div>\n} } @errors), $html, '<input type="submit" value="' . esc($FORMAT->{ $K{next_text} } // 'Next') . qq{">\n</form>\n};
    }
    print qq{<script type="text/xml" id="zv_fields"><fields>$xml</fields></script>\n</body></html>\n};
}

# The question's form fields and its data-field description (CDataGeneratorResponder's elements).
sub render {
    my ($q) = @_;
    my ($n, $d) = (esc($q->{name}), $q->{detail});
    my $req = $d->{ $K{required} } ? 'true' : 'false';
    my $num = sub { number($d, @_) };
    if ($q->{kind} eq 'select') {
        my @opt = @{ $q->{options} };
        my $sub = $q->{subtype};
        my $x = "<type>select</type><subtype>$sub</subtype><required>$req</required><indices>"
            . join(',', map { esc($_->[0]) } @opt) . "</indices>";
        if ($sub eq 'combo') {
            return (qq{<select name="$n"><option value=""></option>} . join('', map { '<option value="' . esc($_->[0]) . "\">$_->[1]</option>" } @opt) . "</select>\n", $x);
        }
        if ($sub eq 'check') {
            $x .= '<min>' . $num->('min', '') . '</min><max>' . $num->('max', '') . '</max><exclusiveindices></exclusiveindices>';
            return (join('', map { qq{<label><input type="checkbox" name="${n}_} . esc($_->[0]) . qq{" value="1"> $_->[1]</label><br>\n} } @opt), $x);
        }
        return (join('', map { qq{<label><input type="radio" name="$n" value="} . esc($_->[0]) . qq{"> $_->[1]</label><br>\n} } @opt), $x);
    }
    if ($q->{kind} eq 'numeric') {
        my $dec = $d->{ $K{decimal} } ? 'true' : 'false';
        # Whole numbers within the range, unless the question takes decimals.
        my ($min, $max) = ($num->('min', 0), $num->('max', 100));
        ($min, $max) = (ceil($min), floor($max)) unless $d->{ $K{decimal} };
        my $x = "<type>numeric</type><required>$req</required><decimal>$dec</decimal><min>$min</min><max>$max</max>";
        $x .= '<na>' . esc(tags($d->{ $K{na} })) . '</na>' if defined $d->{ $K{na} };
        return (qq{<input type="text" name="$n">\n}, $x);
    }
    if ($q->{kind} eq 'openend') {
        my ($min, $max) = ($num->('min', 0), $num->('max', 255));
        my $x = "<type>openend</type><required>" . ($min > 0 ? 'true' : 'false') . "</required><min>$min</min><max>$max</max>";
        return ($d->{ $K{type} } && $d->{ $K{type} } eq 'free'
            ? qq{<textarea name="$n" maxlength="$max"></textarea>\n}
            : qq{<input type="text" name="$n" maxlength="$max">\n}, $x);
    }
    if ($q->{kind} =~ /^aca/) {
        my @atts = @{ aca_atts($q) };
        my @levels = map { my $a = $_; map { [ $a->{ $K{name} }, $_ ] } @{ $a->{ $K{levels} } } } @atts;
        my @scale = @{ ($d->{ $K{anchor_header} } || {})->{ $K{anchors} } || [] };
        my ($min, $max) = $q->{kind} eq 'acacal' ? ($d->{ $K{min} }, $d->{ $K{max} }) : (1, scalar @scale);
        my $text = sub { concept(map { esc("$levels[abs($_) - 1][0]: $levels[abs($_) - 1][1]") } @_) };
        if ($q->{kind} eq 'acarat') {
            my $a = $atts[ $q->{task} - 1 ];
            return (join('', map { '<div class="level">' . esc($a->{ $K{levels} }[ $_ - 1 ]) . "</div>\n" . radios("${n}_$_", map { [ $_, $scale[ $_ - 1 ] ] } 1 .. @scale) } 1 .. @{ $a->{ $K{levels} } }),
                join('', map { "<field><name>${n}_$_</name><type>acarat</type><min>1</min><max>$max</max></field>" } 1 .. @{ $a->{ $K{levels} } }));
        }
        my @design = aca_design($q);
        my $h = $q->{kind} eq 'acaimp' ? '<div class="concept">' . esc($atts[ $q->{task} - 1 ]{ $K{name} }) . ': ' . esc($atts[ $q->{task} - 1 ]{ $K{levels} }[ $design[1] - 1 ])
                . ' / ' . esc($atts[ $q->{task} - 1 ]{ $K{levels} }[ $design[0] - 1 ]) . "</div>\n"
            : $q->{kind} eq 'acapar' ? '<div class="concept">' . $text->(grep { $_ < 0 } @design) . "</div>\n" . '<div class="concept">' . $text->(grep { $_ > 0 } @design) . "</div>\n"
            : '<div class="concept">' . $text->(@design) . "</div>\n";
        return ($h . ($q->{kind} eq 'acacal' ? qq{<input type="text" name="$n">\n} : radios($n, map { [ $_, $scale[ $_ - 1 ] ] } 1 .. @scale)),
            "<type>$q->{kind}</type><min>$min</min><max>$max</max>");
    }
    if ($q->{kind} eq 'cva') {
        my ($ex, $task) = $q->{name} =~ /^(.*)_(\d+)$/;
        my @atts = @{ $d->{ $K{attributes} } || [] };
        my ($designer, $counts, $design) = design_file("_CVA$d->{ $K{exercise_id} }_$d->{ $K{design_id} }.cgi", 4, 'C');
        if ($design && $task <= $counts->[1] && @atts) {
            my $first = ((version('CVA', $ex, $d, $designer, $counts->[0]) - 1) * $counts->[1] + $task - 1) * $counts->[2] * @atts;
            my $h = join("<div class=\"or\"></div>\n", map { my $c = $first + $_ * @atts; '<div class="concept">' . concept(map { $design->[ $c + $_ ] == 255 ? '' : $atts[$_]{ $K{levels} }[ $design->[ $c + $_ ] ] } 0 .. $#atts) . "</div>\n" } 0 .. $counts->[2] - 1);
            my $single = $d->{ $K{single_concept} } || {};
            my @scale = @{ ($d->{ $K{anchor_header} } || {})->{ $K{anchors} } || [] };
            return ($h . qq{<input type="text" name="$n">\n}, "<type>cva</type><subtype>single</subtype><inputtype>numeric</inputtype><min>$single->{ $K{min} }</min><max>$single->{ $K{max} }</max>")
                if ($single->{ $K{type} } // '') eq 'numeric';
            return ($h . radios($n, map { [ $_ + 1, $scale[$_] ] } 0 .. $#scale), '<type>cva</type><subtype>' . (%$single ? 'single' : 'pairwise')
                . '</subtype><inputtype>radio</inputtype><min>1</min><max>' . @scale . '</max>') if @scale;
        }
    }
    if ($q->{kind} eq 'cbc') {
        my ($ex, $task) = $q->{name} =~ /^(.*)_Random(\d+)$/;
        my @atts = @{ $d->{ $K{attributes} } || [] };
        my @cells = @{ $d->{ $K{fixed_designs} }{ $q->{name} } || [] };
        my ($designer, $counts, $design) = $task ? design_file("_CBC$d->{ $K{exercise_id} }_$d->{ $K{design_id} }.cgi", 4, 'C') : ();
        if ($design && $task <= $counts->[1]) {
            my $size = $counts->[2] * $counts->[3];
            my $first = ((version('CBC', $ex, $d, $designer, $counts->[0]) - 1) * $counts->[1] + $task - 1) * $size;
            @cells = @$design[ $first .. $first + $size - 1 ];
        }
        my @concepts = map { my $c = $_; [ $c + 1, concept(map { $cells[ $c * @atts + $_ ] == 255 ? '' : $atts[$_]{ $K{levels} }[ $cells[ $c * @atts + $_ ] ] } 0 .. $#atts) ] } 0 .. (@atts ? @cells / @atts : 0) - 1;
        return (radios($n, @concepts), '<type>cbc</type><subtype>discretechoice</subtype><min>1</min><max>' . @concepts . '</max><dualresponsenone>false</dualresponsenone>') if @concepts;
    }
    if ($q->{kind} eq 'maxdiff') {
        my ($ex, $set) = $q->{name} =~ /^(.*)_(\d+)$/;
        my ($designer, $counts, $design) = design_file("_MXD$d->{ $K{exercise_id} }_$d->{ $K{design_id} }.cgi", 3, 's<');
        if ($design && $set <= $counts->[1]) {
            my $first = ((version('MXD', $ex, $d, $designer, $counts->[0]) - 1) * $counts->[1] + $set - 1) * $counts->[2];
            my $items = list_items($LISTS, $d->{ $K{list_name} });
            my @items = map { [ $_ + 1, $items->[$_][1] ] } @$design[ $first .. $first + $counts->[2] - 1 ];
            return ('<div class="best">' . text_of($d->{ $K{best_header} }) . "</div>\n" . radios("${n}_b", @items)
                . ($d->{ $K{best_only} } ? '' : '<div class="worst">' . text_of($d->{ $K{worst_header} }) . "</div>\n" . radios("${n}_w", @items)),
                '<type>maxdiff</type><indices>' . join(',', map { $_->[0] } @items) . '</indices><bestonly>' . ($d->{ $K{best_only} } ? 'true' : 'false')
                . '</bestonly><dualresponseanchor>false</dualresponseanchor>');
        }
    }
    if ($q->{kind} eq 'acbcbyo') {
        my ($h, $x) = ('', '<type>acbcbyo</type><subtype>radio</subtype><atts>' . join(',', acbc_atts($q->{acbc})) . '</atts>');
        my ($p) = acbc_pricing($q->{acbc});
        for my $a (acbc_atts($q->{acbc})) {
            my ($att, @levels) = acbc_att($q->{acbc}, $a);
            $h .= '<div class="attribute">' . esc($att) . "</div>\n" . radios("${n}_$a", map { [ $_ + 1, esc($levels[$_] . ($p ? ' (+' . price_text($q->{acbc}, acbc_level_price($q->{acbc}, $a, $_ + 1)) . ')' : '')) ] } 0 .. $#levels);
            $x .= qq{<levs attindex="$a">} . join(',', 1 .. @levels) . '</levs>';
        }
        return ($h, $x);
    }
    if ($q->{kind} =~ /^acbc(musthave|unacceptables)$/) {
        my $must = $1 eq 'musthave';
        # Must-haves offer the BYO concept's levels [attribute, level, rule 0: that level only];
        # unacceptables the other levels [attribute, level].
        my @rules = map { my $a = $_; my $byo = $ROW{"$q->{ex}_BYO_$a"} || 1; my (undef, @l) = acbc_att($q->{acbc}, $a);
            $must ? [ $a, $byo, 0 ] : map { [ $a, $_ ] } grep { $_ != $byo } 1 .. @l } acbc_atts($q->{acbc});
        set_sys("$q->{name}_shown" => '[' . join(',', map { '[' . join(',', @$_) . ']' } @rules) . ']');
        my $label = sub { my ($att, @l) = acbc_att($q->{acbc}, $_[0][0]); esc($att . ($d->{ $K{label_separator} } // ' - ') . $l[ $_[0][1] - 1 ]) };
        return (radios($n, [ 0, esc($d->{ $K{none_above} }) ], map { [ $_ + 1, $label->($rules[$_]) ] } 0 .. $#rules),
            "<type>$q->{kind}</type><values>" . join('', map { "<value>$_</value>" } 0 .. @rules) . '</values>');
    }
    if ($q->{kind} =~ /^acbc(screener|choicetask)$/) {
        my @concepts = acbc_concepts($q);
        my %levels = map { $_ => [ acbc_att($q->{acbc}, $_) ] } acbc_atts($q->{acbc});
        my @atts = split /,/, $ROW{"sys_ACBC_$q->{ex}_atts"};
        my $text = sub { my $c = $concepts[ $_[0] - 1 ]; concept(map { esc($levels{ $atts[$_] } ? $levels{ $atts[$_] }[ $c->[ $_ + 1 ] ] : price_text($q->{acbc}, $c->[ $_ + 1 ])) } 0 .. $#atts) };
        if ($1 eq 'screener') {
            my $cps = $q->{acbc}{ $K{concepts_per_screener} };
            my @shown = grep { $_ <= @concepts } ($q->{task} - 1) * $cps + 1 .. $q->{task} * $cps;
            set_sys("$q->{name}_shown" => join(',', @shown));
            return (join('', map { '<div class="concept">' . $text->($shown[$_]) . "</div>\n" . radios("${n}_" . ($_ + 1), [ 1, esc($d->{ $K{accept_text} }) ], [ 0, esc($d->{ $K{reject_text} }) ]) } 0 .. $#shown),
                '<type>acbcscreener</type><concepts>' . @shown . '</concepts>') if @shown;
        }
        elsif (my @shown = acbc_tournament($q, \@concepts)) {
            set_sys("$q->{name}_shown" => join(',', @shown));
            return (radios($n, map { [ $_ + 1, $text->($shown[$_]) ] } 0 .. $#shown), '<type>acbcchoicetask</type><min>1</min><max>' . @shown . '</max>') if @shown > 1;
        }
    }
    return ('', $q->{kind} eq 'terminate' ? '<type>terminate</type>' : '<type>text/filler</type>');
}
